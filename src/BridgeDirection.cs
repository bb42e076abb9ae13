/// <summary>
/// Which way a bridge advisor points; generic shows the plain icon.
/// </summary>
public enum BridgeDirection
{
    left,
    right,
    generic
}
