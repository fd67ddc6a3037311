/// <summary>
/// Six directions: the centre, the four sides, then kNone last.
/// </summary>
public enum JActivityDirection
{
	kCenter,
	kLeft,
	kRight,
	kUp,
	kDown,
	kNone,
}
