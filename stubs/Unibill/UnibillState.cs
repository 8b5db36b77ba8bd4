// Stand-in for Unibill (in-app billing): UnibillState, how initialisation went.
public enum UnibillState
{
    SUCCESS,
    CRITICAL_ERROR,
}
