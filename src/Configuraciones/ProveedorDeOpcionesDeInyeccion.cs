using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Conforma un proveedor de las distintas opciones de inyección de dependencias de la aplicación
/// </summary>
public class ProveedorDeOpcionesDeInyeccion
{
    /// <summary>
    /// There is one entry per exact type T, as seen at the call site. Subclass instances stored
    /// under a base type are found only through that base type.
    /// </summary>
    private readonly Dictionary<Type, IOpcionesDeInyeccion> opciones = new();


    /// <summary>
    /// Devuelve la configuración de un tipo concreto
    /// </summary>
    /// <typeparam name="T">Tipo de opción de configuración</typeparam>
    /// <returns>Devuelve las opciones</returns>
    public T? Dame<T>() where T: class, IOpcionesDeInyeccion
    {
        if (opciones.TryGetValue( typeof(T), out IOpcionesDeInyeccion? value ) )
        {
            // If nothing is stored under this key, null is returned instead of an exception, so
            // callers must handle absent options.
            return value as T;
        }
        return default(T);
    }

    /// <summary>
    /// Asigna las opciones de configuración
    /// </summary>
    /// <typeparam name="T">Tipo de configuración</typeparam>
    /// <param name="p_opciones">Opciones</param>
    public void Asigna<T>(T p_opciones) where T : class, IOpcionesDeInyeccion
    {
        // Assigning an existing type replaces the previous options object, which drops any
        // configurations it had collected.
        this.opciones[typeof(T)] = p_opciones;
    }

    /// <summary>
    /// Devuelve las instancias de todas las opciones de configuración de inyección del proyecto
    /// </summary>
    /// <returns></returns>
    public IEnumerable<IOpcionesDeInyeccion> DameTodas()
    {
        // This is a live view over the stored values. Mutating the provider during enumeration
        // throws InvalidOperationException.
        return opciones.Values;
    }
}
