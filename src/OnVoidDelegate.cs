/// <summary>
/// Parameterless callback type with no return value.
/// </summary>
public delegate void OnVoidDelegate();
