/*
 * Session log record types under their JSON names: the root holds one object for each logged part,
 * and the project part nests its site location.
 */
namespace DorneVex.Objects.SessionLogObjects;

/// <summary>
/// The session log record (JSON names): its parts exist from the start, so that callers fill them
/// in directly.
/// </summary>
public class SessionLogRoot
{
    public double session_duration { get; set; }
    public ProjectDetails project_details { get; set; } = new();
    public OrganizationDetails organization_details { get; set; } = new();
    public Code code { get; set; } = new();
    public CodeCompliance compliance { get; set; } = new();
    public Dashboard dashboard { get; set; } = new();
    public Glazing glazing { get; set; } = new();
    /// <summary>
    /// Each record gets its own empty list, never one shared between records; GlassAssembly entries
    /// are added to it.
    /// </summary>
    public List<GlassAssembly> assemblies { get; set; } = [];
}

public class ProjectDetails
{
    public string project_name { get; set; }
    /// <summary>
    /// Created with the details, so lat and lng read 0 until set rather than the location being
    /// null.
    /// </summary>
    public Location location { get; set; } = new();
    public string building_name { get; set; }
    public string author { get; set; }
    public string project_issue_date { get; set; }
    public string project_status { get; set; }
    public string client_name { get; set; }
    public string project_address { get; set; }
    public string project_number { get; set; }
    public string project_type { get; set; }
    public int floors { get; set; }
}

public class Location
{
    public double lat { get; set; }
    public double lng { get; set; }
}

public class OrganizationDetails
{
    public string organization_name { get; set; }
    public string organization_desc { get; set; }
}
