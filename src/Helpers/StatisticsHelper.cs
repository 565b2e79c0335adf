/*
 * Chart view models: each ChartData pairs a label with a count, and StatisticsViewModel keeps one
 * list per location level.
 */
using Microsoft.AspNetCore.Mvc;
using misatix.Helpers;

namespace misatix.Helpers;

public class ChartData
{
    public string Label { get; set; }
    public int Count { get; set; }
}

public class StatisticsViewModel
{
    public List<ChartData> GovernorateStats { get; set; }
    public List<ChartData> DirectorateStats { get; set; }
    public List<ChartData> CityStats { get; set; }
}
