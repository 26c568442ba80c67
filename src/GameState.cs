/// <summary>
/// The states the game moves through; GameManager.m_state holds the current one.
/// </summary>
public enum GameState {
	NO_GAME,
	MAIN_MENU,
	PLAYING,
	PLAYER_DIED,
	GAME_OVER,
}
