/// <summary>
/// The session's state; GameOver first, so a freshly loaded scene waits for StartGame.
/// </summary>
public enum GameStates
{
    GameOver,
    Playing
}
