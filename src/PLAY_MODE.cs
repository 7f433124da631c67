/// <summary>
/// g.gl.PlayMode. The code also writes the free mode as the literal 0.
/// </summary>
public enum PLAY_MODE
{
    FREE = 0,
}
