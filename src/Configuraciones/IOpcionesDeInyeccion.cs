using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Interface para configurar la inyección de dependencias
/// </summary>
public interface IOpcionesDeInyeccion { }

/// <summary>
/// Permite configurar opciones de inyección
/// </summary>
/// <typeparam name="T">Tipo de la opción de configuración</typeparam>
public interface IOpcionesConfigurables<T>
{
    /// <summary>
    /// Configuraciones
    /// </summary>
    System.Collections.Generic.IList<T> Configuraciones { get; }
}
