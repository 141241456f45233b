namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Interface para configurar la aplicación
/// </summary>
public interface IOpcionesDeConfiguracion { }
