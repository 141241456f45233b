using Microsoft.AspNetCore.Builder;
using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Opciones de configuración de servicios
  /// </summary>
  public class OpcionesDeConfiguraciones : IOpcionesDeConfiguracion, IOpcionesConfigurables<OpcionesDeConfiguraciones.IConfiguracion> {
    /// <inheritdoc />
    private readonly IList<IConfiguracion> configuraciones = new List<IConfiguracion>();
    /// <inheritdoc />
    #pragma warning disable CS8603 // Posible tipo de valor devuelto de referencia nulo
    IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;
    #pragma warning restore CS8603 // Posible tipo de valor devuelto de referencia nulo

    /// <inheritdoc />
    public void Incluye(Action<IApplicationBuilder> p_configuracion) {
      // Each call appends a new step, and nothing here removes an earlier one or checks for
      // duplicates, so the same action passed twice runs twice.
      configuraciones.Add(new Configuracion(p_configuracion));
    }

    /// <summary>
    /// Configura la aplicación
    /// </summary>
    /// <param name="p_aplicacion">Aplicación a configurar</param>
    internal void Configura(IApplicationBuilder p_aplicacion) {
      // Steps run in the order they were added, which becomes the middleware order on the
      // application, so the order of the calls to Incluye is significant.
      foreach(var configuracion in configuraciones) {
        configuracion.Configura(p_aplicacion);
      }
    }


    /// <summary>
    /// Configuración
    /// </summary>
    public interface IConfiguracion {
      /// <summary>
      /// Configura
      /// </summary>
      /// <param name="p_aplicacion">Aplicación a configurar</param>
      void Configura(IApplicationBuilder p_aplicacion);
    }


    /// <summary>
    /// Configuración a medida
    /// </summary>
    /// <param name="p_configuracion">Configuración</param>
    private class Configuracion(Action<IApplicationBuilder> p_configuracion) : IConfiguracion {
      /// <summary>
      /// Configuración
      /// </summary>
      private readonly Action<IApplicationBuilder> configuracion = p_configuracion;


      /// <inheritdoc />
      public void Configura(IApplicationBuilder p_aplicacion) {
        // Any exception thrown by the action propagates and stops the steps that follow it.
        configuracion(p_aplicacion);
      }
    }
  }
}
