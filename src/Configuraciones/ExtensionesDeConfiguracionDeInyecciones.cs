using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Métodos de extensión para las opciones de configuración de inyecciones
  /// </summary>
  public static class ExtensionesDeConfiguracionDeInyecciones {
    /// <summary>
    /// Configura los servicios
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de configuración</param>
    public static void ConfiguraInyecciones(this IServiceCollection p_servicios, OpcionesDeInyecciones p_opciones) {
      // This applies whatever the options object registers onto the service collection.
      p_opciones.Configura(p_servicios);
    }

    /// <summary>
    /// Configura las opciones de inyección
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de inyección</param>
    public static void ConfiguraInyecciones(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones) {
      p_servicios.ConfiguraInyecciones(p_opciones.Inyecciones());
    }


    /// <summary>
    /// Obtiene las opciones para configurar la inyección
    /// </summary>
    /// <param name="p_proveedor">Proveedor de las opciones de inyección</param>
    /// <returns>Opciones de configuración</returns>
    public static OpcionesDeInyecciones Inyecciones(this ProveedorDeOpcionesDeInyeccion p_proveedor) {
      // The object is created on first use and then reused from the provider, so repeated calls
      // configure the same instance.
      OpcionesDeInyecciones? opciones = p_proveedor.Dame<OpcionesDeInyecciones>();
      if (opciones == null) {
        opciones = new OpcionesDeInyecciones();
        p_proveedor.Asigna<OpcionesDeInyecciones>(opciones);
      }
      return opciones;
    }
  }
}
