using System.CodeDom.Compiler;

[GeneratedCode("PropertyChanged.Fody", "1.0.0.0")]
internal class ProcessedByFody
{
    internal const string FodyVersion = "2.3.25.0";
    internal const string PropertyChanged = "1.0.0.0";
}
