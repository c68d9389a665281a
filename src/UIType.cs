// The kind of UI layout in use: Web (desktop browser) or Mobile.
public enum UIType
{
	Web,
	Mobile
}
