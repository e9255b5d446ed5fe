/*
 * The addresses of the web services. The host of each instance URL follows the EndPoint chosen in
 * the application settings cache (Production when nothing is cached). When the environment
 * variable DORNEVEX_SERVICES_URL is set (e.g. http://127.0.0.1:5080), it replaces the host of
 * every URL but the licence service's, static ones included (those when first used); each new
 * instance reads it. The licence service's address always follows the settings alone.
 */
using System;
using DorneVex.Enums;
using DorneVex.Utils.CacheUtils;

namespace DorneVex.Communication;

public class EndPoints
{
    public const string HostVariable = "DORNEVEX_SERVICES_URL";

    private static string Override => Environment.GetEnvironmentVariable(HostVariable)?.TrimEnd('/');

    public static readonly string REPORT_BASE_URL = (Override ?? "https://platform.elroria.example") + "/reports/";
    public static readonly string VITRO_GLASS_ANALYTICS = (Override ?? "https://analytics.elroria.example") + "/glass-analytics?token=";
    public static readonly string PLATFORM_HOME = (Override ?? "https://platform.elroria.example") + "/";
    public static readonly string NEW_PLATFORM_HOME = (Override ?? "https://app.elroria.example") + "/";

    private readonly string _apiHost;
    private readonly string _viewHost;
    private readonly string _licenseHost;

    public EndPoints()
    {
        switch (ApplicationSettingsCacheManager.Instance.GetCache()?.EndPoint ?? EndPointEnum.Production)
        {
            case EndPointEnum.Staging:
                _licenseHost = "https://api.staging.elroria.example";
                _viewHost = "https://platform.staging.elroria.example";
                break;
            case EndPointEnum.Development:
                _licenseHost = "https://api.dev.elroria.example";
                _viewHost = "https://platform.dev.elroria.example";
                break;
            default:
                _licenseHost = "https://api.elroria.example";
                _viewHost = "https://platform.elroria.example";
                break;
        }

        _apiHost = Override ?? _licenseHost;
        _viewHost = Override ?? _viewHost;
    }

    public string URL_SEND_ERROR_LOGS => _apiHost + "/error-logs";
    public string URL_SESSION_LOGS => _apiHost + "/session-logs";
    public string URL_TORNEVIO_SNAPSHOT => _apiHost + "/reports";
    public string SURFACE_SOLAR_LOADS => _apiHost + "/solar-loads";
    public string SURFACE_HEAT_GAIN => _apiHost + "/heat-gain";
    public string URL_GET_CODES => _apiHost + "/codes";
    public string URL_GET_REGION => _apiHost + "/regions";
    public string URL_DEFAULT_OPTION_FILTERS => _apiHost + "/option-filters";
    public string URL_LINC_DATA_GET => _apiHost + "/linc-data";
    public string AUTODISTRIBUTE_GLAZING => _apiHost + "/glazing-distribution";
    public string URL_LICENSE => _licenseHost + "/license";

    /// <summary>
    /// The web-view host, without a trailing slash.
    /// </summary>
    public string GetHostView() => _viewHost;
}
