using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Métodos de extensión para las opciones de configuración de inyección de servicios
  /// </summary>
  public static class ExtensionesDeConfiguracionDeServicios {
    /// <summary>
    /// Configura los servicios
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de configuración</param>
    public static void ConfiguraServicios(this IServiceCollection p_servicios, OpcionesDeInyeccionDeServicios p_opciones) {
      // This applies the registrations in the order they were added.
      p_opciones.Configura(p_servicios);
    }

    /// <summary>
    /// Configura las opciones de inyección de servicios
    /// </summary>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones de inyección</param>
    public static void ConfiguraServicios(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones) {
      p_servicios.ConfiguraServicios(p_opciones.Servicios());
    }


    /// <summary>
    /// Obtiene las opciones para configurar la inyección de servicios
    /// </summary>
    /// <param name="p_proveedor">Proveedor de las opciones de inyección</param>
    /// <returns>Opciones de configuración</returns>
    public static OpcionesDeInyeccionDeServicios Servicios(this ProveedorDeOpcionesDeInyeccion p_proveedor) {
      // The object is created on first use and then shared through the provider.
      OpcionesDeInyeccionDeServicios? opciones = p_proveedor.Dame<OpcionesDeInyeccionDeServicios>();
      if (opciones == null) {
        opciones = new OpcionesDeInyeccionDeServicios();
        p_proveedor.Asigna<OpcionesDeInyeccionDeServicios>(opciones);
      }
      return opciones;
    }

    /// <summary>
    /// Incluye un servicio
    /// </summary>
    /// <typeparam name="TServicio">Tipo del servicio</typeparam>
    /// <typeparam name="TImplementacion">Tipo de la implementación</typeparam>
    /// <typeparam name="TOpciones">Tipo de las opciones</typeparam>
    /// <param name="p_servicios">Servicios</param>
    /// <param name="p_opciones">Opciones del servicio</param>
    /// <returns>Colección de servicios</returns>
    public static IServiceCollection IncluyeServicio<TServicio, TImplementacion, TOpciones>(this IServiceCollection p_servicios, Action<TOpciones> p_opciones) where TServicio : class where TImplementacion : class, TServicio where TOpciones: OpcionesDeServicio, new() {
      // The options object is new on every call, so settings never carry over between services.
      var opciones = new TOpciones();
      // The callback runs before anything is read, so a lifetime set with TieneCicloDeVida applies
      // to all the descriptors below.
      p_opciones(opciones);
      foreach (var descriptor in opciones.Descriptores) {
        p_servicios.Add(descriptor);
      }
      // The implementation is always registered as itself, so it can be resolved directly and
      // through TServicio.
      p_servicios.Add(ServiceDescriptor.Describe(typeof(TImplementacion), typeof(TImplementacion), opciones.CicloDeVida));
      if (!typeof(TServicio).Equals(typeof(TImplementacion))) {
        // The service is forwarded to the implementation's registration, so within one scope both
        // resolve to the same object for Scoped or Singleton.
        p_servicios.Add(ServiceDescriptor.Describe(typeof(TServicio), (servicios) => servicios.GetRequiredService<TImplementacion>(), opciones.CicloDeVida));
      }
      return p_servicios;
    }
  }


  /// <summary>
  /// Opciones de servicio
  /// </summary>
  public class OpcionesDeServicio() {
    /// <summary>
    /// Servicios disponibles
    /// </summary>
    /// <returns>Servicios</returns>
    public IEnumerable<ServiceDescriptor> Descriptores {
      get {
        // An entry with no lifetime of its own takes CicloDeVida when this is read, so the default
        // follows the latest lifetime set.
        return serviciosUsados.Select(d => d.Funcion != null ?
          ServiceDescriptor.Describe(d.Servicio, d.Funcion, d.Ambito ?? CicloDeVida) :
          ServiceDescriptor.Describe(d.Servicio, d.Implementacion, d.Ambito ?? CicloDeVida));
      }
    }


    /// <summary>
    /// Lista de servicios usados
    /// </summary>
    private readonly List<(Type Servicio, Type Implementacion, Func<IServiceProvider, object>? Funcion, ServiceLifetime? Ambito)> serviciosUsados = [];
    /// <summary>
    /// Ciclo de vida
    /// </summary>
    public ServiceLifetime CicloDeVida { get; protected set; } = ServiceLifetime.Scoped;


    /// <summary>
    /// Incluye un servicio
    /// </summary>
    /// <typeparam name="TServicio">Tipo del servicio</typeparam>
    /// <typeparam name="TImplementacion">Tipo de la implementación</typeparam>
    /// <param name="p_servicio">Servicio</param>
    /// <param name="p_cicloDeVida">Ciclo de vida</param>
    protected void Usa<TServicio, TImplementacion>(Func<IServiceProvider, TImplementacion> p_servicio, ServiceLifetime? p_cicloDeVida = null) where TServicio : class where TImplementacion : class, TServicio {
      // The factory registers the concrete type, and any interface is forwarded to it through a
      // second entry.
      serviciosUsados.Add((typeof(TImplementacion), typeof(TImplementacion), p_servicio, p_cicloDeVida));
      if (!typeof(TServicio).Equals(typeof(TImplementacion))) {
        serviciosUsados.Add((typeof(TServicio), typeof(TImplementacion), (servicios) => servicios.GetRequiredService<TImplementacion>(), p_cicloDeVida));
      }
    }

    /// <summary>
    /// Incluye un servicio
    /// </summary>
    /// <typeparam name="TServicio">Tipo del servicio</typeparam>
    /// <typeparam name="TImplementacion">Tipo de la implementación</typeparam>
    /// <param name="p_cicloDeVida">Ciclo de vida</param>
    protected void Usa<TServicio, TImplementacion>(ServiceLifetime? p_cicloDeVida = null) where TServicio : class where TImplementacion : class, TServicio {
      // A null factory means the implementation type is used directly when it is built.
      serviciosUsados.Add((typeof(TImplementacion), typeof(TImplementacion), null, p_cicloDeVida));
      if (!typeof(TServicio).Equals(typeof(TImplementacion))) {
        serviciosUsados.Add((typeof(TServicio), typeof(TImplementacion), (servicios) => servicios.GetRequiredService<TImplementacion>(), p_cicloDeVida));
      }
    }


    /// <summary>
    /// Configura un ciclo de vida
    /// </summary>
    /// <param name="p_cicloDeVida">Ciclo de vida</param>
    internal void TieneCicloDeVida(ServiceLifetime p_cicloDeVida) {
      CicloDeVida = p_cicloDeVida;
    }
  }


  /// <summary>
  /// Extensiones para las opciones de servicio
  /// </summary>
  public static class OpcionesDeServicioExtensiones {
    /// <summary>
    /// Configura un ciclo de vida
    /// </summary>
    /// <typeparam name="T">Tipo de las opciones</typeparam>
    /// <param name="p_opciones">Opciones</param>
    /// <param name="p_cicloDeVida">Ciclo de vida</param>
    /// <returns>Opciones</returns>
    public static T TieneCicloDeVida<T>(this T p_opciones, ServiceLifetime p_cicloDeVida) where T : OpcionesDeServicio {
      // This returns the same object, so calls can be chained inside the configuration callback.
      p_opciones.TieneCicloDeVida(p_cicloDeVida);
      return p_opciones;
    }
  }
}
