using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Métodos de extensión para las opciones de configuración de inyección de servicios
  /// </summary>
  public static class ExtensionesDeConfiguracionDeServiciosEnSegundoPlano {
    /// <summary>
    /// Configura los servicios
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de configuración</param>
    public static void ConfiguraServiciosEnSegundoPlano(this IServiceCollection p_servicios, OpcionesDeInyeccionDeServiciosEnSegundoPlano p_opciones) {
      // This applies whatever the background-service options register onto the collection.
      p_opciones.Configura(p_servicios);
    }

    /// <summary>
    /// Configura las opciones de inyección de servicios
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de inyección</param>
    public static void ConfiguraServiciosEnSegundoPlano(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones) {
      // A provider without stored options gets an empty object created and stored before it is
      // applied.
      p_servicios.ConfiguraServiciosEnSegundoPlano(p_opciones.ServiciosEnSegundoPlano());
    }


    /// <summary>
    /// Obtiene las opciones para configurar la inyección de servicios
    /// </summary>
    /// <param name="p_proveedor">Proveedor de las opciones de inyección</param>
    /// <returns>Opciones de configuración</returns>
    public static OpcionesDeInyeccionDeServiciosEnSegundoPlano ServiciosEnSegundoPlano(this ProveedorDeOpcionesDeInyeccion p_proveedor) {
      // The object is created lazily and cached in the provider, so configuring it repeatedly
      // affects one shared instance.
      OpcionesDeInyeccionDeServiciosEnSegundoPlano? opciones = p_proveedor.Dame<OpcionesDeInyeccionDeServiciosEnSegundoPlano>();
      if (opciones == null) {
        opciones = new OpcionesDeInyeccionDeServiciosEnSegundoPlano();
        p_proveedor.Asigna<OpcionesDeInyeccionDeServiciosEnSegundoPlano>(opciones);
      }
      return opciones;
    }
  }
}
