/*
 * Holds tutorial progress steps as plain int constants that start at 0 and go up by one per step,
 * plus the outcomes a PVE game can end with, where None (0) is the default.
 */
namespace Controllers
{
    public static class PVETutorialSteps
    {
        public const int NotStarted = 0;
        public const int PVEEntered = 1;
        public const int CharacterSelected = 2;
        public const int RunStarted = 3;
    }

    public static class BuildTutorialSteps
    {
        public const int NotStarted = 0;
        public const int CreateNewDeck = 1;
        public const int SelectMaster = 2;
        public const int DragCard = 3;
        public const int SaveDeck = 4;
    }

    public enum PVEGameResult
    {
        None,
        Win,
        Draw,
        Defeat
    }

}
