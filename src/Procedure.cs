/// <summary>
/// Delegate type for any method taking no arguments and returning nothing.
/// </summary>
internal delegate void Procedure();
