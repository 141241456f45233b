using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Opciones de inyección de servicios ejecutados en segundo plano
/// </summary>
public class OpcionesDeInyeccionDeServiciosEnSegundoPlano : IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyeccionDeServiciosEnSegundoPlano.IConfiguracion>
{
    /// <summary>
    /// Registration steps are kept in insertion order and are replayed into the service collection
    /// only when Configura runs, so changes made after that call have no effect.
    /// </summary>
    private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();

    IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;

    /// <summary>
    /// Quita la configuración de un servicio
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    public void Quita<T>() where T : class, IHostedService
    {
        Quita(typeof(T));
    }

    /// <summary>
    /// Quita la configuración de un tipo de servicio
    /// </summary>
    /// <param name="p_tipo">Tipo de servicio</param>
    public void Quita(Type p_tipo)
    {
        // ToList takes a snapshot of the matches before removal, because removing from the list
        // while the Where query is still enumerating it would throw. Every entry whose Tipo
        // matches is removed, and a type with no entries leaves the list unchanged.
        foreach ( IConfiguracion configuracion in configuraciones.Where( c => c.Tipo.Equals( p_tipo ) ).ToList() )
        {
            configuraciones.Remove(configuracion);
        }
    }

    /// <summary>
    /// Incluye la configuración de un servicio
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    public void Incluye<T>() where T : class, IHostedService
    {
        // Registering a type alone uses that same type as its own implementation.
        Incluye<T,T>();
    }

    /// <summary>
    /// Incluye la configuración de un servicio
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <typeparam name="I">Tipo de la implementación del servicios</typeparam>
    public void Incluye<T,I>() where T : class, IHostedService where I : class, T
    {
        Incluye<T>(typeof(I));
    }

    /// <summary>
    /// Incluye la configuración de un servicios
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_implementacion">Tipo de la implementación del servicios</param>
    public void Incluye<T>(Type p_implementacion) where T : class, IHostedService
    {
        // Nothing here stops the same type from being included twice. Each entry is replayed
        // later, and each replay adds its own singleton and its own hosted service.
        configuraciones.Add( new ConfiguracionEstandar<T>( p_implementacion ) );
    }

    /// <summary>
    /// Incluye la configuración de un servico
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_configuracion">Configuración a medida para la creación del servicio</param>
    public void Incluye<T>(Func<IServiceProvider,T> p_configuracion) where T : class,IHostedService
    {
        configuraciones.Add(new ConfiguracionAMedida<T>(p_configuracion));
    }

    /// <summary>
    /// Incluye la configuración de un servicio
    /// </summary>
    /// <typeparam name="T">Tipo del servicio</typeparam>
    /// <param name="p_instancia">Instancia ya creada del servicio</param>
    public void Incluye<T>(T p_instancia) where T : class,IHostedService
    {
        configuraciones.Add(new ConfiguracionInstanciada<T>(p_instancia));
    }

    /// <summary>
    /// Entries run in the order they were added. With duplicates, a later AddSingleton for the same
    /// T is the one GetRequiredService&lt;T&gt; resolves.
    /// </summary>
    internal void Configura( IServiceCollection p_servicios )
    {
        foreach ( IConfiguracion configuracion in configuraciones )
        {
            configuracion.Configura( p_servicios );
        }
    }

    /// <summary>
    /// Interface para las opciones de configuración
    /// </summary>
    public interface IConfiguracion
    {
        /// <summary>
        /// Configura un servicios
        /// </summary>
        /// <param name="p_servicios">Instancia de los <see cref="IServiceCollection">servicios</see></param>
        void Configura( IServiceCollection p_servicios );

        /// <summary>
        /// Tipo del servicio a inyectar
        /// </summary>
        public Type Tipo { get; }
    }    

    private class ConfiguracionEstandar<T> : IConfiguracion where T : class, IHostedService
    {
        private readonly Type implementacion;

        public Type Tipo => typeof( T );

        public ConfiguracionEstandar(Type p_implementacion)
        {
            this.implementacion = p_implementacion;
        }

        public void Configura(IServiceCollection p_servicios)
        {
            // The service is registered as a singleton under T first. The hosted-service entry
            // then resolves that same singleton, so T injected elsewhere and the running
            // background service are one object.
            p_servicios.AddSingleton( typeof( T ), implementacion );
            // A factory is used here instead of AddHostedService<T>, because that overload would
            // construct a second instance separate from the singleton.
            p_servicios.AddHostedService( p => p.GetRequiredService<T>() );
        }
    }

    private class ConfiguracionAMedida<T> : IConfiguracion where T : class,IHostedService
    {
        internal readonly Func<IServiceProvider,object> configuracion;

        public Type Tipo => typeof( T );

        public ConfiguracionAMedida(Func<IServiceProvider,object> p_configuracion)
        {
            this.configuracion = p_configuracion;
        }

        public void Configura(IServiceCollection p_servicios)
        {
            // The factory is passed as Func<IServiceProvider,object>, so it goes to the
            // AddSingleton(Type, factory) overload and is invoked once, by the container, when T
            // is first resolved.
            p_servicios.AddSingleton( typeof( T ), configuracion );
            p_servicios.AddHostedService( p => p.GetRequiredService<T>() );
        }
    }

    private class ConfiguracionInstanciada<T> : IConfiguracion where T : class, IHostedService
    {
        internal readonly object instancia;

        public Type Tipo => typeof( T );

        public ConfiguracionInstanciada(object p_instancia)
        {
            instancia = p_instancia;
        }

        public void Configura(IServiceCollection p_servicios)
        {
            // The ready instance is handed to the container as-is, so the container never
            // constructs it.
            p_servicios.AddSingleton( typeof( T ), instancia );
            p_servicios.AddHostedService( p => p.GetRequiredService<T>() );
        }
    }
}
