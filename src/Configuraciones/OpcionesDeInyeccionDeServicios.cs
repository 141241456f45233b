using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Opciones de configuración de inyección de servicios
  /// </summary>
  public class OpcionesDeInyeccionDeServicios : IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyeccionDeServicios.IConfiguracion> {
    /// <inheritdoc />
    private IList<IConfiguracion> configuraciones = [];
    /// <inheritdoc />
    #pragma warning disable CS8603 // Posible tipo de valor devuelto de referencia nulo
    IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;
    #pragma warning restore CS8603 // Posible tipo de valor devuelto de referencia nulo


    /// <summary>
    /// Quita
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    public void Quita<T>() where T : class {
      // The match is on the exact service type, so registrations made for a base type or interface
      // are kept.
      Quita(typeof(T));
    }

    /// <summary>
    /// Quita
    /// </summary>
    /// <param name="p_tipo">Tipo del servicio</param>
    public void Quita(Type p_tipo) {
      // All matching entries are removed, whatever their lifetime or kind, and the list is copied
      // with ToList before the removals.
      foreach(var c in configuraciones.Where(c => c.Tipo.Equals(p_tipo)).ToList()) {
        configuraciones.Remove(c);
      }
    }


    /// <summary>
    /// Incluye un servicio con ámbito transient
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    public void IncluyeTransient<T>() where T : class {
      // The type is registered as both the service and the implementation, so it must be a
      // concrete constructible class when it is resolved.
      IncluyeTransient<T, T>();
    }

    /// <summary>
    /// Incluye un servicio con ámbito scoped
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    public void IncluyeScoped<T>() where T : class {
      IncluyeScoped<T, T>();
    }

    /// <summary>
    /// Incluye un servicio con ámbito singleton
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    public void IncluyeSingleton<T>() where T : class {
      IncluyeSingleton<T, T>();
    }

    /// <summary>
    /// Incluye un servicio con ámbito transient
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <typeparam name="I">Tipo de la implementación</typeparam>
    public void IncluyeTransient<T, I>() where T : class where I : class, T {
      Incluye<T, I>(ServiceLifetime.Transient);
    }

    /// <summary>
    /// Incluye un servicio con ámbito scoped
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <typeparam name="I">Tipo de la implementación</typeparam>
    public void IncluyeScoped<T, I>() where T : class where I : class, T {
      Incluye<T, I>(ServiceLifetime.Scoped);
    }

    /// <summary>
    /// Incluye un servicio con ámbito singleton
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <typeparam name="I">Tipo de la implementación</typeparam>
    public void IncluyeSingleton<T, I>() where T : class where I : class, T {
      Incluye<T, I>(ServiceLifetime.Singleton);
    }

    /// <summary>
    /// Incluye un servicio
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <typeparam name="I">Tipo de la implementación</typeparam>
    /// <param name="p_ambito">Ámbito del servicio</param>
    private void Incluye<T, I>(ServiceLifetime p_ambito) where T : class where I : class, T {
      // The generic constraint I : T is lost once this becomes Type values, so the non-generic
      // path below depends on its callers having checked compatibility.
      Incluye(typeof(T), typeof(I), p_ambito);
    }

    /// <summary>
    /// Incluye un servicio
    /// </summary>
    /// <param name="p_tipo">Tipo del servicio</param>
    /// <param name="p_implementacion">Tipo de la implementación</param>
    /// <param name="p_ambito">Ámbito del servicio</param>
    private void Incluye(Type p_tipo, Type p_implementacion, ServiceLifetime p_ambito) {
      // Unlike Incluye in the options class, nothing is removed beforehand, so repeated calls add
      // several registrations for the same service type.
      configuraciones.Add(new ConfiguracionEstandar(p_tipo, p_implementacion, p_ambito));
    }


    /// <summary>
    /// Incluye un servicio con ámbito transient
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_configuracion">Función a aplicar para obtener la implementación</param>
    public void IncluyeTransient<T>(Func<IServiceProvider, T> p_configuracion) where T : class {
      Incluye(ServiceLifetime.Transient, p_configuracion);
    }

    /// <summary>
    /// Incluye un servicio con ámbito scoped
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_configuracion">Función a aplicar para obtener la implementación</param>
    public void IncluyeScoped<T>(Func<IServiceProvider, T> p_configuracion) where T : class {
      Incluye(ServiceLifetime.Scoped, p_configuracion);
    }

    /// <summary>
    /// Incluye un servicio con ámbito singleton
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_configuracion">Función a aplicar para obtener la implementación</param>
    public void IncluyeSingleton<T>(Func<IServiceProvider, T> p_configuracion) where T : class {
      Incluye(ServiceLifetime.Singleton, p_configuracion);
    }

    /// <summary>
    /// Incluye un servicio
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_ambito">Ámbito del servicio</param>
    /// <param name="p_configuracion">Función a aplicar para obtener la implementación</param>
    private void Incluye<T>(ServiceLifetime p_ambito, Func<IServiceProvider, T> p_configuracion) where T : class {
      Incluye(typeof(T), p_ambito, p_configuracion);
    }

    /// <summary>
    /// Incluye un servicio
    /// </summary>
    /// <param name="p_tipo">Tipo del servicio</param>
    /// <param name="p_ambito">Ámbito del servicio</param>
    /// <param name="p_configuracion">Función a aplicar para obtener la implementación</param>
    private void Incluye(Type p_tipo, ServiceLifetime p_ambito, Func<IServiceProvider, object> p_configuracion) {
      // The factory is stored as Func<IServiceProvider, object>, which the covariance of Func
      // allows for a reference type T.
      configuraciones.Add(new ConfiguracionAMedida(p_tipo, p_ambito, p_configuracion));
    }


    /// <summary>
    /// Incluye un objeto con ámbito singleton
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_instancia">Instancia a usar</param>
    public void IncluyeSingleton<T>(T p_instancia) where T : class {
      IncluyeSingleton(typeof(T), p_instancia);
    }

    /// <summary>
    /// Incluye un objeto con ámbito singleton
    /// </summary>
    /// <param name="p_tipo">Tipo del servicio</param>
    /// <param name="p_instancia">Instancia a usar</param>
    public void IncluyeSingleton(Type p_tipo, object p_instancia) {
      // The given instance is shared by every resolution and is not created by the container.
      configuraciones.Add(new ConfiguracionSingleton(p_tipo, p_instancia));
    }


    /// <summary>
    /// Configura los servicios
    /// </summary>
    /// <param name="p_servicios">Colección de servicios</param>
    internal void Configura(IServiceCollection p_servicios) {
      // Registrations are added in insertion order, so with several entries for one type the last
      // one added wins for single resolution.
      foreach (var configuracion in configuraciones) {
        configuracion.Configura(p_servicios);
      }
    }


    /// <summary>
    /// Configuración
    /// </summary>
    public interface IConfiguracion {
      /// <summary>
      /// Tipo del servicio
      /// </summary>
      Type Tipo { get; }

      /// <summary>
      /// Configura
      /// </summary>
      /// <param name="p_servicios">Colección de servicios</param>
      void Configura(IServiceCollection p_servicios);
    }


    /// <summary>
    /// Configuración estándar
    /// </summary>
    /// <param name="p_tipo">Tipo del servicio</param>
    /// <param name="p_implementacion">Tipo de la implementación</param>
    /// <param name="p_ambito">Ámbito del servicio</param>
    private class ConfiguracionEstandar(Type p_tipo, Type p_implementacion, ServiceLifetime p_ambito) : IConfiguracion {
      /// <inheritdoc />
      private readonly Type tipo = p_tipo;
      /// <inheritdoc />
      public Type Tipo => tipo;
      /// <summary>
      /// Tipo de la implementación
      /// </summary>
      private readonly Type implementacion = p_implementacion;
      /// <summary>
      /// Ámbito del servicio
      /// </summary>
      internal readonly ServiceLifetime ambito = p_ambito;


      /// <inheritdoc />
      public void Configura(IServiceCollection p_servicios) {
        // Only the three defined lifetimes are handled, and a value cast from any other number
        // throws when it is applied, not when it is added.
        switch (ambito) {
          case ServiceLifetime.Transient:
            p_servicios.AddTransient(tipo, implementacion);
          break;
          case ServiceLifetime.Scoped:
            p_servicios.AddScoped(tipo, implementacion);
          break;
          case ServiceLifetime.Singleton:
            p_servicios.AddSingleton(tipo, implementacion);
          break;
          default:
            throw new NotImplementedException();
        }
      }
    }


    /// <summary>
    /// Configuración a medida
    /// </summary>
    /// <param name="p_tipo">Tipo del servicio</param>
    /// <param name="p_ambito">Ámbito del servicio</param>
    /// <param name="p_configuracion">Función a aplicar para obtener la implementación</param>
    private class ConfiguracionAMedida(Type p_tipo, ServiceLifetime p_ambito, Func<IServiceProvider, object> p_configuracion) : IConfiguracion {
      /// <inheritdoc />
      private readonly Type tipo = p_tipo;
      /// <inheritdoc />
      public Type Tipo => tipo;
      /// <summary>
      /// Ámbito del servicio
      /// </summary>
      internal readonly ServiceLifetime ambito = p_ambito;
      /// <summary>
      /// Función para configurar los servicios
      /// </summary>
      internal readonly Func<IServiceProvider, object> configuracion = p_configuracion;


      /// <inheritdoc />
      public void Configura(IServiceCollection p_servicios) {
        // The same lifetime rule applies here, and the factory runs on each resolution for
        // Transient and once per scope for Scoped.
        switch (ambito) {
          case ServiceLifetime.Transient:
            p_servicios.AddTransient(tipo, configuracion);
          break;
          case ServiceLifetime.Scoped:
            p_servicios.AddScoped(tipo, configuracion);
          break;
          case ServiceLifetime.Singleton:
            p_servicios.AddSingleton(tipo, configuracion);
          break;
          default:
            throw new NotImplementedException();
        }
      }
    }


    /// <summary>
    /// Configuración de un objeto singleton
    /// </summary>
    /// <param name="p_tipo">Tipo del servicio</param>
    /// <param name="p_instancia">Instancia a usar</param>
    private class ConfiguracionSingleton(Type p_tipo, object p_instancia) : IConfiguracion {
      /// <inheritdoc />
      private readonly Type tipo = p_tipo;
      /// <inheritdoc />
      public Type Tipo => tipo;
      /// <summary>
      /// Instancia a usar
      /// </summary>
      internal readonly object instancia = p_instancia;


      /// <inheritdoc />
      public void Configura(IServiceCollection p_servicios) {
        // The instance is passed to the container unchanged.
        p_servicios.AddSingleton(tipo, instancia);
      }
    }
  }
}
