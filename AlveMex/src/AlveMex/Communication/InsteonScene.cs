/*
 * Holds one Insteon scene's ID, name and house ID, set once in the constructor and read-only
 * afterwards.
 */
namespace AlveMex.Communication
{
    internal class InsteonScene
    {
        public string HouseID { get; private set; }

        public string SceneID { get; private set; }

        public string SceneName { get; private set; }

        public InsteonScene(string sceneId, string sceneName, string houseId)
        {
            this.HouseID = houseId;
            this.SceneID = sceneId;
            this.SceneName = sceneName;
        }
    }
}
