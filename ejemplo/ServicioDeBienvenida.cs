using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Dalrazo.Inyecciones.Ejemplo;

/// <summary>
/// Servicio en segundo plano que anuncia el saludo cuando el host lo inicia
/// </summary>
/// <param name="p_registro">Registro</param>
/// <param name="p_saludo">Opciones del saludo</param>
/// <param name="p_entorno">Entorno de la aplicación</param>
public class ServicioDeBienvenida(ILogger<ServicioDeBienvenida> p_registro, IOptions<OpcionesDeSaludo> p_saludo, string? p_entorno) : BackgroundService
{
    /// <inheritdoc />
    protected override Task ExecuteAsync(CancellationToken p_cancelacion)
    {
        p_registro.LogInformation("Entorno {Entorno}: {Saludo}", p_entorno, p_saludo.Value.Texto);
        return Task.CompletedTask;
    }
}
