using System;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Atributos;

/// <summary>
/// Atributo de decoración de implementaciones de servicios
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class ServicioAttribute : Attribute
{
    /// <summary>
    /// Indica para quién y como se usaría el servicio
    /// </summary>
    /// <param name="p_para">Tipo o interface del servicio</param>
    /// <param name="p_ambito">Ámbito o ciclo de vida del servicio</param>
    /// <param name="p_tiposGenericos">Tipos genericos de la implementación</param>
    public ServicioAttribute(Type p_para, ServiceLifetime p_ambito = ServiceLifetime.Scoped,params Type[] p_tiposGenericos)
    {
        // Para is stored as given, with no check that the decorated class implements it.
        Para = p_para;
        // The lifetime defaults to Scoped when no value is passed.
        Ambito = p_ambito;
        // When no generic types are passed, params yields an empty array, never null.
        // AllowMultiple lets one class carry several of these attributes, one per service type.
        TiposGenericos = p_tiposGenericos;
    }

    /// <summary>
    /// Tipo para el servicio
    /// </summary>
    public Type Para { get; private set; }

    /// <summary>
    /// Tipos genericos de la implementación del servicio
    /// </summary>
    public Type[] TiposGenericos { get; private set; }

    /// <summary>
    /// Ámbito o ciclo de vida del servicio
    /// </summary>
    public ServiceLifetime Ambito { get; private set; }
}
