using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Inyecciones.Modelos;

/// <summary>
/// Interface para un módulo de Dalrazo
/// </summary>
public interface IModulo
{
    /// <summary>
    /// Configura los servicios del módulo
    /// </summary>
    /// <param name="p_opciones">Opciones de configuración de los servicios</param>
    /// <param name="p_configuracion">Configuración</param>
    /// <param name="p_entorno">Entorno al que pertenece el módulo</param>
    void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, string? p_entorno);

    /// <summary>
    /// Configura la aplicación del módulo
    /// </summary>
    /// <param name="p_opciones">Configuración de las aplicaciones</param>
    /// <param name="p_entorno">Entorno del módulo</param>
    void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno);
}
