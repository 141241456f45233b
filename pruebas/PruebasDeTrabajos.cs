/*
 * Tests that fill a provider or options object, apply it to a ServiceCollection, host or
 * ApplicationBuilder through the library's extension methods, and then check the resulting
 * registrations or behaviour. Most tests build a fresh container and compare identity with Same or
 * NotSame to prove lifetimes and instance sharing. Configuration values come from an in-memory
 * collection built by the helper, so each test controls the single Saludo:Texto value it binds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dalrazo.Inyecciones.Atributos;
using Dalrazo.Inyecciones.Configuraciones;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Xunit;

namespace Dalrazo.Inyecciones.Pruebas;

/// <summary>
/// Pruebas de cada trabajo de la biblioteca y de las reglas en las que se apoyan
/// </summary>
public class PruebasDeTrabajos
{
    /// <summary>
    /// Holds only Saludo:Texto, so binding leaves Veces at whatever the target already has;
    /// Configuracion("Hola") binds Texto to Hola.
    /// </summary>
    private static IConfiguration Configuracion(string p_texto) =>
        new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["Saludo:Texto"] = p_texto }).Build();

    [Fact]
    public void LosServiciosSeRegistranConSuCicloDeVida()
    {
        var proveedor = new ProveedorDeOpcionesDeInyeccion();
        var saludo = new OpcionesDeSaludo();
        proveedor.Servicios().IncluyeTransient<IContador, Contador>();
        // The scoped assertions resolve this factory registration by Contador, the lambda's return
        // type.
        proveedor.Servicios().IncluyeScoped(_ => new Contador());
        proveedor.Servicios().IncluyeSingleton(saludo);
        proveedor.Servicios().IncluyeSingleton(typeof(object), "instancia");
        var servicios = new ServiceCollection();
        servicios.ConfiguraServicios(proveedor);

        using var contenedor = servicios.BuildServiceProvider();
        // Transient: two resolves give two distinct instances.
        Assert.NotSame(contenedor.GetRequiredService<IContador>(), contenedor.GetRequiredService<IContador>());
        using (var ambito = contenedor.CreateScope())
        {
            Assert.Same(ambito.ServiceProvider.GetRequiredService<Contador>(), ambito.ServiceProvider.GetRequiredService<Contador>());
            // A second scope yields a different scoped instance from the first.
            Assert.NotSame(contenedor.CreateScope().ServiceProvider.GetRequiredService<Contador>(), ambito.ServiceProvider.GetRequiredService<Contador>());
        }
        Assert.Same(saludo, contenedor.GetRequiredService<OpcionesDeSaludo>());
        Assert.Equal("instancia", contenedor.GetRequiredService<object>());
        // One descriptor per call, kept in the order the calls were made.
        Assert.Equal(new[] { ServiceLifetime.Transient, ServiceLifetime.Scoped, ServiceLifetime.Singleton, ServiceLifetime.Singleton }, servicios.Select(s => s.Lifetime));
    }

    [Fact]
    public void QuitaSoloQuitaElTipoExactoDelServicio()
    {
        var opciones = new OpcionesDeInyeccionDeServicios();
        opciones.IncluyeSingleton<IContador, Contador>();
        opciones.IncluyeScoped<Contador>();
        opciones.IncluyeTransient<OpcionesDeSaludo>();
        // Removes only entries whose service type is exactly Contador; the IContador entry stays
        // even though its implementation is Contador.
        opciones.Quita<Contador>();
        // The Type overload removes the same way, leaving the IContador entry as the only one.
        opciones.Quita(typeof(OpcionesDeSaludo));
        var servicios = new ServiceCollection();
        servicios.ConfiguraServicios(opciones);

        Assert.Equal(typeof(IContador), Assert.Single(servicios).ServiceType);
    }

    [Fact]
    public void UnServicioIncluyeSusServiciosDependientes()
    {
        var servicios = new ServiceCollection();
        // Adds the pair plus the registrations OpcionesDeContador declares, then sets Singleton as
        // the lifetime.
        servicios.IncluyeServicio<IContador, Contador, OpcionesDeContador>(o => o.TieneCicloDeVida(ServiceLifetime.Singleton));

        using var contenedor = servicios.BuildServiceProvider();
        // Both service types share one instance, so the two registrations do not each create their
        // own Contador.
        Assert.Same(contenedor.GetRequiredService<Contador>(), contenedor.GetRequiredService<IContador>());
        // Entries without a lifetime of their own take the one set last; the other keeps its own.
        Assert.All(servicios.Where(s => s.ServiceType != typeof(OpcionesDeSaludo)), s => Assert.Equal(ServiceLifetime.Singleton, s.Lifetime));
        // The transient factory entry keeps its own lifetime, so two resolves differ.
        Assert.NotSame(contenedor.GetRequiredService<OpcionesDeSaludo>(), contenedor.GetRequiredService<OpcionesDeSaludo>());
    }

    [Fact]
    public void LasOpcionesSeLeenDeLaConfiguracion()
    {
        var proveedor = new ProveedorDeOpcionesDeInyeccion();
        proveedor.Opciones().Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
        var servicios = new ServiceCollection();
        // Registers the binding in the container against a configuration holding Hola.
        servicios.ConfiguraOpciones(proveedor, Configuracion("Hola"));
        var cargadas = new OpcionesDeSaludo { Veces = 3 };
        // Binds straight into an existing instance through ref, without the container: Texto
        // becomes Adiós and Veces keeps the 3 set here.
        proveedor.Opciones().CargaOpciones(ref cargadas, Configuracion("Adiós"));

        using var contenedor = servicios.BuildServiceProvider();
        Assert.Equal("Hola", contenedor.GetRequiredService<IOptions<OpcionesDeSaludo>>().Value.Texto);
        // A key missing from the section leaves the current value.
        Assert.Equal(("Adiós", 3), (cargadas.Texto, cargadas.Veces));
    }

    [Fact]
    public void UnaNuevaFuenteDeOpcionesReemplazaALaAnterior()
    {
        var opciones = new OpcionesDeInyeccionDeOpciones();
        opciones.Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
        // A second source for the same type replaces the section with a delegate that sets Veces.
        opciones.Incluye<OpcionesDeSaludo>(o => o.Veces = 5);
        var aMano = new OpcionesDeSaludo();
        // Only the delegate applies: Texto stays empty and Veces becomes 5 although the
        // configuration holds Hola.
        opciones.CargaOpciones(ref aMano, Configuracion("Hola"));
        // Including the section again replaces the delegate, so the container later yields Texto
        // Hola and the default Veces of 1.
        opciones.Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
        var servicios = new ServiceCollection();
        servicios.ConfiguraOpciones(opciones, Configuracion("Hola"));
        opciones.Quita<OpcionesDeSaludo>();
        var sinFuente = new OpcionesDeSaludo { Texto = "igual" };
        // With no source left for the type, the instance keeps Texto "igual".
        opciones.CargaOpciones(ref sinFuente, Configuracion("Hola"));

        using var contenedor = servicios.BuildServiceProvider();
        Assert.Equal(("", 5), (aMano.Texto, aMano.Veces));
        var resueltas = contenedor.GetRequiredService<IOptions<OpcionesDeSaludo>>().Value;
        Assert.Equal(("Hola", 1), (resueltas.Texto, resueltas.Veces));
        Assert.Equal("igual", sinFuente.Texto);
    }

    [Fact]
    public async Task ElHostIniciaLosServiciosEnSegundoPlano()
    {
        var proveedor = new ProveedorDeOpcionesDeInyeccion();
        // The host starts the same Latido instance that the container resolves by its own type, so
        // the test can await that instance's Iniciado signal.
        proveedor.ServiciosEnSegundoPlano().Incluye<Latido>();
        var constructor = Host.CreateApplicationBuilder();
        constructor.Services.ConfiguraServiciosEnSegundoPlano(proveedor);
        using var host = constructor.Build();

        await host.StartAsync();
        // The ten-second timeout turns a service that never starts into a failure instead of a
        // hang.
        await host.Services.GetRequiredService<Latido>().Iniciado.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await host.StopAsync();
    }

    [Fact]
    public void CadaServicioEnSegundoPlanoEsElMismoObjetoQueSeInyecta()
    {
        var opciones = new OpcionesDeInyeccionDeServiciosEnSegundoPlano();
        var latido = new Latido();
        opciones.Incluye(latido);
        opciones.Incluye<Eco>(_ => new Eco());
        opciones.Incluye<IHostedService, Latido>();
        // Removes only the entry included under IHostedService, leaving Latido and Eco.
        opciones.Quita(typeof(IHostedService));
        var servicios = new ServiceCollection();
        servicios.ConfiguraServiciosEnSegundoPlano(opciones);

        using var contenedor = servicios.BuildServiceProvider();
        // GetServices returns them in inclusion order, and each hosted service is the same object
        // as the one given or resolved by its concrete type.
        Assert.Equal(new object[] { latido, contenedor.GetRequiredService<Eco>() }, contenedor.GetServices<IHostedService>());
    }

    [Fact]
    public void LosPasosDeInyeccionSeAplicanEnOrden()
    {
        var proveedor = new ProveedorDeOpcionesDeInyeccion();
        proveedor.Inyecciones().Usa(s => s.AddSingleton<IContador, Contador>());
        // s.Count is read when this step runs; the first step has already added one descriptor, so
        // the registered object is 1.
        proveedor.Inyecciones().Usa(s => s.AddSingleton<object>(s.Count));
        var servicios = new ServiceCollection();
        servicios.ConfiguraInyecciones(proveedor);

        Assert.Equal(1, servicios.BuildServiceProvider().GetRequiredService<object>());
    }

    [Fact]
    public async Task LasConfiguracionesSonMiddlewareEnSuOrden()
    {
        var proveedor = new ProveedorDeOpcionesDeConfiguracion();
        var orden = new List<string>();
        // Use calls the next delegate, so both middlewares run and order records primero then
        // segundo.
        proveedor.Configuraciones().Incluye(a => a.Use(async (contexto, siguiente) => { orden.Add("primero"); await siguiente(); }));
        proveedor.Configuraciones().Incluye(a => a.Run(contexto => { orden.Add("segundo"); return Task.CompletedTask; }));
        // A builder over an empty container is enough because neither middleware resolves a
        // service.
        var aplicacion = new ApplicationBuilder(new ServiceCollection().BuildServiceProvider());
        aplicacion.ConfiguraConfiguraciones(proveedor);

        await aplicacion.Build()(new DefaultHttpContext());
        Assert.Equal(new[] { "primero", "segundo" }, orden);
    }

    [Fact]
    public void LosProveedoresGuardanUnaOpcionPorTipo()
    {
        var inyeccion = new ProveedorDeOpcionesDeInyeccion();
        var configuracion = new ProveedorDeOpcionesDeConfiguracion();
        // Dame returns null while no option of that type has been stored.
        Assert.Null(inyeccion.Dame<OpcionesDeInyecciones>());
        Assert.Null(configuracion.Dame<OpcionesDeConfiguraciones>());
        // The first call creates and stores the option; later calls return that same object.
        var servicios = inyeccion.Servicios();
        var configuraciones = configuracion.Configuraciones();
        var asignadas = new OpcionesDeInyecciones();
        inyeccion.Asigna(new OpcionesDeInyecciones());
        // Asigna replaces the stored option of the same type, so this second assignment is the one
        // kept.
        inyeccion.Asigna(asignadas);

        Assert.Same(servicios, inyeccion.Servicios());
        Assert.Same(asignadas, inyeccion.Inyecciones());
        // Lists every stored option: servicios first, then the assigned inyecciones object.
        Assert.Equal(new object[] { servicios, asignadas }, inyeccion.DameTodas());
        Assert.Same(configuraciones, configuracion.Configuraciones());
        Assert.Same(configuraciones, Assert.Single(configuracion.DameTodas()));
    }

    [Fact]
    public void LasListasConfigurablesIncluyenYQuitan()
    {
        var pasos = new List<string>();
        var opciones = new OpcionesDeInyecciones();
        IOpcionesConfigurables<OpcionesDeInyecciones.IConfiguracion> configurables = opciones;
        configurables.IncluyeConfiguracion(new PasoAnotado(pasos, "base"));
        configurables.IncluyeConfiguracion(new PasoDerivado(pasos, "derivado"));
        // Removes only PasoDerivado entries, so applying the options runs just the base step.
        configurables.QuitaConfiguraciones<PasoDerivado>();
        // The only application of the steps, so pasos ends holding "base" alone.
        new ServiceCollection().ConfiguraInyecciones(opciones);
        configurables.IncluyeConfiguracion(new PasoDerivado(pasos, "derivado"));
        // Removing by PasoAnotado also drops the PasoDerivado just added, so subclasses match and
        // the list ends empty.
        configurables.QuitaConfiguraciones(typeof(PasoAnotado));
        IOpcionesConfigurablesUnicas<string> unica = new ConfiguracionUnica();
        unica.AsignaConfiguracion("primera");
        // The single-value configurable keeps only the last assignment.
        unica.AsignaConfiguracion("segunda");

        Assert.Equal(new[] { "base" }, pasos);
        Assert.Empty(configurables.Configuraciones);
        Assert.Equal("segunda", unica.Configuracion);
        unica.QuitaConfiguracion();
        Assert.Null(unica.Configuracion);
    }

    [Fact]
    public async Task UnModuloConfiguraServiciosYAplicacion()
    {
        var modulo = new ModuloDeSaludo();
        // Args put Saludo:Texto=Hola into configuration, and the environment name is fixed as
        // Pruebas.
        var constructor = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = "Pruebas", Args = ["--Saludo:Texto=Hola"] });
        var inyeccion = new ProveedorDeOpcionesDeInyeccion();
        modulo.ConfiguraServicios(inyeccion, constructor.Configuration, constructor.Environment.EnvironmentName);
        constructor.Services.ConfiguraServicios(inyeccion);
        constructor.Services.ConfiguraOpciones(inyeccion, constructor.Configuration);
        await using var aplicacion = constructor.Build();
        var configuracion = new ProveedorDeOpcionesDeConfiguracion();
        modulo.ConfiguraAplicacion(configuracion, aplicacion.Environment);
        aplicacion.ConfiguraConfiguraciones(configuracion);

        // RequestServices is the root container, so the singleton counter is shared across both
        // pipeline runs.
        var contexto = new DefaultHttpContext { RequestServices = aplicacion.Services };
        await ((IApplicationBuilder)aplicacion).Build()(contexto);
        // The second run takes the counter to 2, which the assertion expects in the response.
        await ((IApplicationBuilder)aplicacion).Build()(contexto);
        Assert.Equal("Hola Pruebas 2", contexto.Items["respuesta"]);
    }

    [Fact]
    public void ElAtributoDeServicioSeLeePorReflexion()
    {
        // ServiceLifetime orders Singleton before Scoped, so index 0 is the Contador attribute and
        // index 1 the IContador one.
        var atributos = typeof(Contador).GetCustomAttributes<ServicioAttribute>().OrderBy(a => a.Ambito).ToList();

        Assert.Equal((typeof(Contador), ServiceLifetime.Singleton), (atributos[0].Para, atributos[0].Ambito));
        Assert.Equal(new[] { typeof(int), typeof(string) }, atributos[0].TiposGenericos);
        // The attribute given no lifetime reports Scoped and an empty list of generic types.
        Assert.Equal((typeof(IContador), ServiceLifetime.Scoped), (atributos[1].Para, atributos[1].Ambito));
        Assert.Empty(atributos[1].TiposGenericos);
    }
}
