using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Métodos de extensión para las opciones de configuración de opciones sobre la propia clase
  /// </summary>
  public static class ExtensionesDeConfiguracionDeOpciones {
    /// <summary>
    /// Configura los servicios
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de configuración</param>
    /// <param name="p_configuracion">Configuración</param>
    public static void ConfiguraOpciones(this IServiceCollection p_servicios, OpcionesDeInyeccionDeOpciones p_opciones, IConfiguration p_configuracion) {
      // The configuration is passed on so that standard sources can pick their section from it.
      p_opciones.Configura(p_servicios, p_configuracion);
    }

    /// <summary>
    /// Configura las opciones de inyección de opciones
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de inyección</param>
    /// <param name="p_configuracion">Configuración</param>
    public static void ConfiguraOpciones(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion) {
      // This goes through Opciones(), so a provider without stored options gets an empty object
      // created and stored, and nothing is registered.
      p_servicios.ConfiguraOpciones(p_opciones.Opciones(), p_configuracion);
    }


    /// <summary>
    /// Obtiene las opciones para configurar la inyección de opciones
    /// </summary>
    /// <param name="p_proveedor">Proveedor de las opciones de inyección</param>
    /// <returns>Opciones de configuración</returns>
    public static OpcionesDeInyeccionDeOpciones Opciones(this ProveedorDeOpcionesDeInyeccion p_proveedor) {
      // The object is created lazily and cached in the provider, so every caller shares one
      // instance.
      OpcionesDeInyeccionDeOpciones? opciones = p_proveedor.Dame<OpcionesDeInyeccionDeOpciones>();
      if (opciones == null) {
        opciones = new OpcionesDeInyeccionDeOpciones();
        p_proveedor.Asigna<OpcionesDeInyeccionDeOpciones>(opciones);
      }
      return opciones;
    }
  }
}
