using Microsoft.AspNetCore.Builder;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Métodos de extensión para las opciones de configuración de configuraciones
  /// </summary>
  public static class ExtensionesDeConfiguracionDeConfiguraciones {
    /// <summary>
    /// Configura las opciones de configuración de la aplicación
    /// </summary>
    /// <param name="p_aplicacion">Aplicación</param>
    /// <param name="p_opciones">Opciones de configuración</param>
    public static void ConfiguraConfiguraciones(this IApplicationBuilder p_aplicacion, OpcionesDeConfiguraciones p_opciones) {
      // This applies the steps directly onto the application in the order they were added.
      p_opciones.Configura(p_aplicacion);
    }

    /// <summary>
    /// Configura las opciones de configuración
    /// </summary>
    /// <param name="p_aplicacion">Aplicación</param>
    /// <param name="p_opciones">Proveedor de las opciones de configuración</param>
    public static void ConfiguraConfiguraciones(this IApplicationBuilder p_aplicacion, ProveedorDeOpcionesDeConfiguracion p_opciones) {
      p_aplicacion.ConfiguraConfiguraciones(p_opciones.Configuraciones());
    }


    /// <summary>
    /// Obtiene las opciones para configurar las configuraciones
    /// </summary>
    /// <param name="p_proveedor">Proveedor de las opciones de configuración</param>
    /// <returns>Opciones de configuración</returns>
    public static OpcionesDeConfiguraciones Configuraciones(this ProveedorDeOpcionesDeConfiguracion p_proveedor) {
      // The options are created lazily and stored in the provider, so later calls return the same
      // object and their additions accumulate.
      OpcionesDeConfiguraciones? opciones = p_proveedor.Dame<OpcionesDeConfiguraciones>();
      if (opciones == null) {
        opciones = new OpcionesDeConfiguraciones();
        // The new object is stored before it is returned, so work done on it by the caller stays
        // visible to later lookups.
        p_proveedor.Asigna<OpcionesDeConfiguraciones>(opciones);
      }
      return opciones;
    }
  }
}
