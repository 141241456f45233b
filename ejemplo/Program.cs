/*
 * Builds and runs a web host in two phases: the module's services, options, background services
 * and injection steps are registered on the builder before Build, and its middleware
 * configurations are applied to the built application before Run.
 */
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Inyecciones.Ejemplo;
using Dalrazo.Inyecciones.Modelos;
using Microsoft.AspNetCore.Builder;

// The host program: the module fills both providers, and the program applies them.
var constructor = WebApplication.CreateBuilder(args);
IModulo modulo = new ModuloDeSaludo();
var inyeccion = new ProveedorDeOpcionesDeInyeccion();
modulo.ConfiguraServicios(inyeccion, constructor.Configuration, constructor.Environment.EnvironmentName);
constructor.Services.ConfiguraServicios(inyeccion);
constructor.Services.ConfiguraOpciones(inyeccion, constructor.Configuration);
constructor.Services.ConfiguraServiciosEnSegundoPlano(inyeccion);
constructor.Services.ConfiguraInyecciones(inyeccion);

var aplicacion = constructor.Build();
// Configurations need the built application and its environment, so this provider is filled only
// after Build.
var configuracion = new ProveedorDeOpcionesDeConfiguracion();
modulo.ConfiguraAplicacion(configuracion, aplicacion.Environment);
aplicacion.ConfiguraConfiguraciones(configuracion);
aplicacion.Run();
