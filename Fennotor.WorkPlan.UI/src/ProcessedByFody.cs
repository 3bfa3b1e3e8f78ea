/// <summary>
/// This class is used to prove that Fody was actually called.
/// </summary>
internal class ProcessedByFody
{
	/// <summary>
	/// The version of Fody that did the work.
	/// </summary>
	internal const string FodyVersion = "2.3.25.0";

	/// <summary>
	/// The version of PropertyChanged that was executed.
	/// </summary>
	internal const string PropertyChanged = "1.0.0.0";
}
