/// <summary>
/// Marker class holding the weaving tool and add-in version strings as constants.
/// </summary>
internal class ProcessedByFody
{
	internal const string FodyVersion = "2.3.25.0";
	internal const string PropertyChanged = "1.0.0.0";
}
