/// <summary>
/// The stack of screens that IScreen.Process receives; no screen uses it yet.
/// </summary>
public class MenuStack
{
}
