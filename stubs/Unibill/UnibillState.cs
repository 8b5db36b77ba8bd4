// Stand-in for Unibill (in-app billing): UnibillState, how initialisation went.
public enum UnibillState
{
    SUCCESS,
    SUCCESS_WITH_ERRORS,
    CRITICAL_ERROR,
}
