/// <summary>
/// Named by `using static IncidentReport;` lines; it has no members of its own.
/// </summary>
public static class IncidentReport
{
}
