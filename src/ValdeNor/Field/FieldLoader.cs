/*
 * On Awake, starts an additive asynchronous load of the scene named by fieldName, keeping the
 * current scene loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ValdeNor.Field
{   
    public class FieldLoader : MonoBehaviour {
        public string fieldName = "Field001";
        // Use this for initialization
        void Awake () {
            SceneManager.LoadSceneAsync(fieldName, LoadSceneMode.Additive);
        }
    }
}
