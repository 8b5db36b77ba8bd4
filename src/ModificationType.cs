/// <summary>
/// Names a kind of modification: none, or an engine modification.
/// </summary>
public enum ModificationType {
    NONE,
    ENGINE
}
