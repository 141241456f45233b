using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Conforma un proveedor de las distintas opciones de configuración de la aplicación
/// </summary>
public class ProveedorDeOpcionesDeConfiguracion
{
    /// <summary>
    /// There is at most one options object per exact type T. The key is typeof(T) at the call site,
    /// not the object's runtime type.
    /// </summary>
    private readonly Dictionary<Type, IOpcionesDeConfiguracion> opciones = new();

    /// <summary>
    /// Devuelve la configuración de un tipo concreto
    /// </summary>
    /// <typeparam name="T">Tipo de opción de configuración</typeparam>
    /// <returns>Devuelve las opciones</returns>
    public T? Dame<T>() where T : class, IOpcionesDeConfiguracion
    {
        if (this.opciones.TryGetValue(typeof(T), out IOpcionesDeConfiguracion? value))
        {
            // The key is the type used in Asigna, so the cast only fails if the same key was
            // stored under a different T. In that case null is returned.
            return value as T;
        }
        // An unassigned type returns null instead of throwing, so callers must check.
        return default(T);
    }

    /// <summary>
    /// Asigna las opciones de configuración
    /// </summary>
    /// <typeparam name="T">Tipo de configuración</typeparam>
    /// <param name="p_opciones">Opciones</param>
    public void Asigna<T>(T p_opciones) where T : class, IOpcionesDeConfiguracion
    {
        // The indexer overwrites, so assigning the same type again replaces the earlier options
        // instead of throwing.
        this.opciones[typeof(T)] = p_opciones;
    }

    /// <summary>
    /// Devuelve las instancias de todas las opciones de configuración del proyecto
    /// </summary>
    /// <returns></returns>
    public IEnumerable<IOpcionesDeConfiguracion> DameTodas()
    {
        // This returns the live dictionary view, with no particular order guaranteed. Calling
        // Asigna while enumerating it will throw.
        return this.opciones.Values;
    }
}
