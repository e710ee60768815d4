// GameMode : les niveaux de difficulté du jeu.

/**
 * Niveaux de difficulté : GameManager.difficulty vaut l'un d'eux, et sert d'indice dans la liste "Difficulty" d'un niveau.
 * */
public static class GameMode {
	public const int EASY = 0;
	public const int NORMAL = 1;
	public const int EXPERT = 2;
}
