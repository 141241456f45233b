using System.Threading;

namespace Dalrazo.Inyecciones.Ejemplo;

/// <summary>
/// Cuenta las peticiones atendidas por la aplicación
/// </summary>
public class ContadorDePeticiones
{
    private int cuenta;

    /// <summary>
    /// Cuenta una petición más
    /// </summary>
    /// <returns>Número de peticiones contadas</returns>
    public int Siguiente()
    {
        // Requests are served in parallel, so the count is raised atomically.
        return Interlocked.Increment(ref cuenta);
    }
}
