/*
 * Types the tests build on: a counter service described both by attributes and by a
 * dependent-services option, two option classes, background services whose Iniciado task signals
 * that the host ran them, configuration steps that record their name into a shared list, a
 * single-value configurable, and a module that registers a singleton counter and the Saludo
 * section and then adds a terminal middleware writing greeting, environment and count into the
 * request items.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrazo.Inyecciones.Atributos;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Inyecciones.Modelos;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Dalrazo.Inyecciones.Pruebas;

// The classes below are what a caller of the library writes for itself.

internal interface IContador
{
    int Siguiente();
}

/// <summary>
/// The reflection test reads back this attribute, which gives no lifetime, as Scoped with no
/// generic types, and the next one as Singleton with int and string.
/// </summary>
[Servicio(typeof(IContador))]
[Servicio(typeof(Contador), ServiceLifetime.Singleton, typeof(int), typeof(string))]
internal class Contador : IContador
{
    private int cuenta;

    /// <summary>
    /// The increment is not atomic.
    /// </summary>
    public int Siguiente() => ++cuenta;
}

internal class OpcionesDeSaludo
{
    public string Texto { get; set; } = "";

    public int Veces { get; set; } = 1;
}

internal class OpcionesDeContador : OpcionesDeServicio
{
    public OpcionesDeContador()
    {
        Usa<IContador, Contador>();
        // Factory registration with Transient lifetime, so each resolve gives a new instance.
        Usa<OpcionesDeSaludo, OpcionesDeSaludo>(_ => new OpcionesDeSaludo(), ServiceLifetime.Transient);
    }
}

internal class Latido : BackgroundService
{
    /// <summary>
    /// RunContinuationsAsynchronously keeps the test's awaiting code from running inline inside
    /// ExecuteAsync when TrySetResult fires.
    /// </summary>
    public readonly TaskCompletionSource Iniciado = new(TaskCreationOptions.RunContinuationsAsynchronously);

    protected override Task ExecuteAsync(CancellationToken p_cancelacion)
    {
        Iniciado.TrySetResult();
        return Task.CompletedTask;
    }
}

internal class Eco : Latido { }

internal class PasoAnotado(List<string> p_pasos, string p_nombre) : OpcionesDeInyecciones.IConfiguracion
{
    public void Configura(IServiceCollection p_servicios) => p_pasos.Add(p_nombre);
}

internal class PasoDerivado(List<string> p_pasos, string p_nombre) : PasoAnotado(p_pasos, p_nombre) { }

internal class ConfiguracionUnica : IOpcionesConfigurablesUnicas<string>
{
    public string? Configuracion { get; set; }
}

internal class ModuloDeSaludo : IModulo
{
    public void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, string? p_entorno)
    {
        p_opciones.Servicios().IncluyeSingleton<IContador, Contador>();
        p_opciones.Opciones().Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
    }

    public void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno)
    {
        p_opciones.Configuraciones().Incluye(aplicacion => aplicacion.Run(contexto =>
        {
            var saludo = contexto.RequestServices.GetRequiredService<IOptions<OpcionesDeSaludo>>().Value;
            var cuenta = contexto.RequestServices.GetRequiredService<IContador>().Siguiente();
            // With Saludo:Texto=Hola in the Pruebas environment, the second request writes "Hola
            // Pruebas 2".
            contexto.Items["respuesta"] = $"{saludo.Texto} {p_entorno.EnvironmentName} {cuenta}";
            return Task.CompletedTask;
        }));
    }
}
