using System.Collections.Generic;
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Opciones de configuración de opciones sobre la propia clase
  /// </summary>
  public class OpcionesDeInyeccionDeOpciones() : IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyeccionDeOpciones.IConfiguracion> {
    /// <inheritdoc />
    private IList<IConfiguracion> configuraciones = [];
    /// <inheritdoc />
#pragma warning disable CS8603 // Posible tipo de valor devuelto de referencia nulo
    IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;
#pragma warning restore CS8603 // Posible tipo de valor devuelto de referencia nulo


    /// <summary>
    /// Quita la fuente anterior que obtiene las opciones, si existe
    /// </summary>
    /// <typeparam name="T">Tipo de opciones</typeparam>
    public void Quita<T>() where T : class {
      // The matches are copied with ToList before removing because changing the list while the
      // Where query enumerates it would throw.
      foreach (var c in configuraciones.Where(c => c is IConfiguracion<T>).ToList()) {
        configuraciones.Remove(c);
      }
    }


    /// <summary>
    /// Incluye una fuente de la cual obtener las opciones de tipo estándar
    /// </summary>
    /// <typeparam name="T">Tipo de opciones</typeparam>
    /// <param name="p_configuracion">Función para obtener las opciones</param>
    public void Incluye<T>(Func<IConfiguration, IConfiguration> p_configuracion) where T : class {
      // Removing first keeps at most one source per options type, so a later Incluye for the same
      // T replaces an earlier one of either kind.
      Quita<T>();
      configuraciones.Add(new ConfiguracionEstandar<T>(p_configuracion));
    }

    /// <summary>
    /// Incluye una la configuración a medida
    /// </summary>
    /// <typeparam name="T">Tipo de opciones</typeparam>
    /// <param name="p_configuracion">Función para obtener las opciones</param>
    public void Incluye<T>(Action<T> p_configuracion) where T : class {
      // The same replacement rule applies here, so a custom action replaces a
      // configuration-section source for T and vice versa.
      Quita<T>();
      configuraciones.Add(new ConfiguracionAMedida<T>(p_configuracion));
    }


    /// <summary>
    /// Configura los servicios
    /// </summary>
    /// <param name="p_servicios">Colección de servicios</param>
    /// <param name="p_configuracion">Configuración</param>
    internal void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion) {
      // Each remaining source registers its own Configure call, and because Quita replaces earlier
      // entries, T gets one source from here.
      foreach (var configuracion in configuraciones) {
        configuracion.Configura(p_servicios, p_configuracion);
      }
    }

    /// <summary>
    /// Configura las opciones de tipo T
    /// </summary>
    /// <typeparam name="T">Tipo de opciones</typeparam>
    /// <param name="p_opciones">Opciones a configurar</param>
    /// <param name="p_configuracion">Configuración</param>
    public void CargaOpciones<T>(ref T p_opciones, IConfiguration p_configuracion) where T : class {
      // This uses the single source registered for T, and when there is none the options object is
      // left unchanged.
      var configuracion = configuraciones.FirstOrDefault(c => c is IConfiguracion<T>);
      if (configuracion != null) {
        // Binding applies the chosen section's values onto the existing instance, and keys missing
        // from the section leave the current property values in place.
        if (configuracion is ConfiguracionEstandar<T> estandar) ConfigurationBinder.Bind(estandar.configuracion(p_configuracion), p_opciones);
        else if (configuracion is ConfiguracionAMedida<T> aMedida) aMedida.configuracion(p_opciones);
      }
    }


    /// <summary>
    /// Configuración de una fuente de las opciones 
    /// </summary>
    private interface IConfiguracion {
      /// <summary>
      /// Configura
      /// </summary>
      /// <param name="p_servicios">Colección de servicios</param>
      /// <param name="p_configuracion">Configuración</param>
      void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion);
    }


    /// <summary>
    /// Configuración
    /// </summary>
    /// <typeparam name="T">Tipo de opciones</typeparam>
    private interface IConfiguracion<T> : IConfiguracion where T : class {
    }


    /// <summary>
    /// Configuración de una fuente de las opciones de tipo estándar
    /// </summary>
    /// <typeparam name="T">Tipo de opciones</typeparam>
    /// <param name="p_configuracion">Función para obtener las opciones</param>
    private class ConfiguracionEstandar<T>(Func<IConfiguration, IConfiguration> p_configuracion) : IConfiguracion<T> where T : class {
      /// <inheritdoc />
      internal readonly Func<IConfiguration, IConfiguration> configuracion = p_configuracion;


      /// <inheritdoc />
      public void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion) {
        // The function picks the section, for example c => c.GetSection("X"), and binding to that
        // section happens when the options are resolved.
        p_servicios.Configure<T>(configuracion(p_configuracion));
      }
    }


    /// <summary>
    /// Configuración a medida de una fuente de las opciones
    /// </summary>
    /// <typeparam name="T">Tipo de opciones</typeparam>
    /// <param name="p_configuracion">Función para obtener las opciones</param>
    private class ConfiguracionAMedida<T>(Action<T> p_configuracion) : IConfiguracion<T> where T : class {
      /// <inheritdoc />
      internal readonly Action<T> configuracion = p_configuracion;


      /// <inheritdoc />
      public void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion) {
        // The action runs each time the options for T are built, not when this is registered.
        p_servicios.Configure(configuracion);
      }
    }
  }
}
