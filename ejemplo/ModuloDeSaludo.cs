/*
 * Registers a request counter, greeting options bound from the "Saludo" configuration section, and
 * a background service whose factory also passes it the environment name. At application setup it
 * adds a handler that, on each request, resolves the greeting and the next count from the
 * request's services and writes both as one line. The handler depends on these registrations being
 * made first.
 */
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Inyecciones.Modelos;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Dalrazo.Inyecciones.Ejemplo;

/// <summary>
/// Módulo que saluda en cada petición y cuenta las peticiones
/// </summary>
public class ModuloDeSaludo : IModulo
{
    /// <inheritdoc />
    public void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, string? p_entorno)
    {
        p_opciones.Servicios().IncluyeSingleton<ContadorDePeticiones>();
        p_opciones.Opciones().Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
        // The environment name is not a service, so the factory hands it to the background service.
        p_opciones.ServiciosEnSegundoPlano().Incluye(p => new ServicioDeBienvenida(
            p.GetRequiredService<ILogger<ServicioDeBienvenida>>(), p.GetRequiredService<IOptions<OpcionesDeSaludo>>(), p_entorno));
    }

    /// <inheritdoc />
    public void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno)
    {
        // Run adds a terminal handler, so no later middleware in the pipeline is reached.
        p_opciones.Configuraciones().Incluye(aplicacion => aplicacion.Run(contexto =>
        {
            var saludo = contexto.RequestServices.GetRequiredService<IOptions<OpcionesDeSaludo>>().Value;
            // The counter must be one shared instance for the count to keep growing across
            // requests.
            var cuenta = contexto.RequestServices.GetRequiredService<ContadorDePeticiones>().Siguiente();
            // With Texto "Hola", the third request receives "Hola (3)" followed by a newline.
            return contexto.Response.WriteAsync($"{saludo.Texto} ({cuenta})\n");
        }));
    }
}
