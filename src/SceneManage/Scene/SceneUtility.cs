/*
 * Extension helpers that map between the Scenes enum and loaded Unity scenes by comparing enum
 * member names with scene names. The list of enum values is built once and cached. A scene's
 * controller is found as the component on the root object named like the scene. The existence
 * checks walk every currently loaded scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneManage.Scene
{
    public static class SceneUtility
    {
        /// <summary>
        /// Filled on the first read of SceneArray and kept for the rest of the process.
        /// </summary>
        private static Scenes[] sceneArray = null;

        public static Scenes[] SceneArray
        {
            get
            {
                if (sceneArray == null)
                {
                    sceneArray = System.Enum.GetValues(typeof(Scenes))
                        .Cast<Scenes>()
                        .ToArray();
                }
                return sceneArray;
            }
        }

        public static Scenes GetSceneEnum(this UnityEngine.SceneManagement.Scene unitySceneObj)
        {
            // Throws if no enum member's name equals the scene name, because First has no default;
            // for example, a scene named "Title" yields Scenes.Title.
            return SceneArray.First(scene => scene.ToString() == unitySceneObj.name);
        }

        public static T GetSceneController<T>(this Scenes sceneEnum) where T : BaseScene
        {
            if (sceneEnum == Scenes.None)
            {
                return null;
            }
            try
            {
                var sceneName = sceneEnum.ToString();
                var scene = SceneManager.GetSceneByName(sceneName);
                var rootObjects = scene.GetRootGameObjects();
                // The controller must sit on a root object whose name equals the scene name; both
                // a matching object without T and no match at all give null.
                var controller = rootObjects.Where(rootObject => rootObject.name == sceneName)
                                            .Select(rootObject => rootObject.GetComponent<T>())
                                            .FirstOrDefault();
                return controller;
            }
            catch
            {
                // IL Manager関連でエラーを吐くので諦める
                return null;
            }
        }

        public static bool Exists(this Scenes scene)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var sceneObject = SceneManager.GetSceneAt(i);
                if (scene.ToString() == sceneObject.name)
                    return true;
            }
            return false;
        }

        public static bool Exists(string target)
        {
            var sceneObject = GetAllScenes();
            // Matches by substring, not equality, so a target of "Bat" would also count a loaded
            // scene named "Battle".
            return sceneObject.Count((UnityEngine.SceneManagement.Scene scene) => scene.name.Contains(target)) > 0;
        }

        public static UnityEngine.SceneManagement.Scene[] GetAllScenes()
        {
            var scenes = new UnityEngine.SceneManagement.Scene[UnityEngine.SceneManagement.SceneManager.sceneCount];
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                scenes[i] = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
            }
            return scenes;
        }
    }
}
