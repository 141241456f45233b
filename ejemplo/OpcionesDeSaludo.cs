namespace Dalrazo.Inyecciones.Ejemplo;

/// <summary>
/// Opciones del saludo, leídas de la sección Saludo de la configuración
/// </summary>
public class OpcionesDeSaludo
{
    /// <summary>
    /// Texto del saludo
    /// </summary>
    public string Texto { get; set; } = "";
}
