/// <summary>
/// Takes no arguments and returns nothing, so handlers receive no race data.
/// </summary>
public delegate void RacesLoadedHandler();
