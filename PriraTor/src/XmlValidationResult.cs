/// <summary>
/// Outcome of XmlValidator.Load, from best to worst.
/// </summary>
public enum XmlValidationResult
{
    Ok,
    Warning,
    Error,
    Failed
}
