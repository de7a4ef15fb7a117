/// <summary>
/// Three horizontal placement choices with implicit values Left 0, Right 1, Center 2.
/// </summary>
public enum LocateType
{
	Left,
	Right,
	Center
}
