public static class Constants
{
    // Server codes that reject a clan dungeon attack for good (as 425/469 do for a siege attack).
    public const int errorCodeInvalidAttackTime = 425;
    public const int errorCodeWrongAttackValue = 469;

    public const string sceneNameGameScene = Config.SCENE_GAME_PATH;
}
