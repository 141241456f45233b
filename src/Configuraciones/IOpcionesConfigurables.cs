using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.Inyecciones.Configuraciones {
  /// <summary>
  /// Opciones de configuración con múltiples configuraciones
  /// </summary>
  /// <typeparam name="T">Tipo de la configuración</typeparam>
  public interface IOpcionesConfigurables<T> {
    /// <summary>
    /// Incluye una configuración
    /// </summary>
    /// <param name="p_configuracion">Configuración</param>
    public void IncluyeConfiguracion(T p_configuracion) {
      // Entries are appended with no duplicate check, so the same configuration added twice is
      // applied twice.
      Configuraciones.Add(p_configuracion);
    }

    /// <summary>
    /// Quita las configuraciones de la implementación especificada
    /// </summary>
    /// <typeparam name="TImplementacion">Tipo de la implementación de la configuración</typeparam>
    public void QuitaConfiguraciones<TImplementacion>() {
      // The check is the runtime type test, so entries of derived implementations are removed too.
      foreach (var c in Configuraciones.Where(c => c is TImplementacion).ToList()) {
        Configuraciones.Remove(c);
      }
    }

    /// <summary>
    /// Quita las configuraciones de la implementación especificada
    /// </summary>
    /// <param name="p_tipo">Tipo de la implementación de la configuración</param>
    public void QuitaConfiguraciones(Type p_tipo) {
      // IsAssignableFrom also matches subclasses and interfaces of p_tipo, and the list is copied
      // before the removals.
      foreach (var c in Configuraciones.Where(c => p_tipo.IsAssignableFrom(c.GetType())).ToList()) {
        Configuraciones.Remove(c);
      }
    }


    /// <summary>
    /// Configuraciones
    /// </summary>
    IList<T> Configuraciones { get; }
  }


  /// <summary>
  /// Opciones de configuración con configuración única
  /// </summary>
  /// <typeparam name="T">Tipo de la configuración</typeparam>
  public interface IOpcionesConfigurablesUnicas<T> {
    /// <summary>
    /// Asigna una configuración
    /// </summary>
    /// <param name="p_configuracion">Configuración</param>
    public void AsignaConfiguracion(T p_configuracion) {
      // The value replaces any earlier configuration instead of adding to it.
      Configuracion = p_configuracion;
    }

    /// <summary>
    /// Quita la configuración
    /// </summary>
    public void QuitaConfiguracion() {
      // For a reference type this leaves null, which is the state readers see as having no
      // configuration.
      Configuracion = default;
    }


    /// <summary>
    /// Configuración
    /// </summary>
    T? Configuracion { get; protected set; }
  }
}
