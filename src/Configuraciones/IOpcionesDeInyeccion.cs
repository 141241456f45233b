namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Interface para configurar la inyección de dependencias
/// </summary>
public interface IOpcionesDeInyeccion { }
