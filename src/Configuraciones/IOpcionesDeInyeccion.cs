using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Interface para configurar la inyección de dependencias
/// </summary>
public interface IOpcionesDeInyeccion { }
