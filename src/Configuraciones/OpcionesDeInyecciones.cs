using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Opciones de configuración de inyección de dependencias de .Net
/// </summary>
public class OpcionesDeInyecciones : IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyecciones.IConfiguracion>
{
    /// <summary>
    /// Custom steps are kept in the order they were added and run in that order, so a later step
    /// can rely on registrations made by an earlier one.
    /// </summary>
    private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();

    IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;

    /// <summary>
    /// Usa una función personalizada
    /// </summary>
    /// <param name="p_configuracion">Configuración personalizada</param>
    public void Usa(Action<IServiceCollection> p_configuracion)
    {
        configuraciones.Add(new Configuracion(p_configuracion));
    }

    internal void Configura( IServiceCollection p_servicios )
    {
        foreach ( IConfiguracion configuracion in this.configuraciones )
        {
            configuracion.Configura( p_servicios );
        }
    }

    /// <summary>
    /// Opciones de configuración en la inyección de dependencias
    /// </summary>
    public interface IConfiguracion
    {
        /// <summary>
        /// Configura los servicios
        /// </summary>
        /// <param name="p_servicios">Servicios</param>
        void Configura( IServiceCollection p_servicios );
    }

    private class Configuracion : IConfiguracion
    {
        private readonly Action<IServiceCollection> configuracion;

        public Configuracion(Action<IServiceCollection> p_configuracion)
        {
            this.configuracion = p_configuracion;
        }

        public void Configura(IServiceCollection p_servicios)
        {
            // The delegate is invoked with no guard, so any exception it throws propagates out of
            // Configura and the remaining steps do not run.
            configuracion.Invoke( p_servicios );
        }
    }
}
