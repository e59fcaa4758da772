// Stand-in for Unity's event system and scene manager (the engine is not here): the drag handler interfaces and pointer
// data that scripts implement and the host calls directly, and a scene switch carried out by the engine at the next frame.
// There is no pointer input, no raycasting of UI and no scene files.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            if (Engine.HasScene(sceneName))
            {
                Engine.pendingScene = sceneName;
            }
            else
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not registered.");
            }
        }
    }
}
