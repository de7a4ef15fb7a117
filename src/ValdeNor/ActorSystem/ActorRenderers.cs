/*
 * Tracks a set of renderers and the per-instance copies of their materials, so material edits do
 * not touch the shared assets. Setup gathers the child SkinnedMeshRenderers and passes each one to
 * Add. Add swaps every shared material for an instance obtained from Register. Register
 * deduplicates instances by material name, so renderers using same-named materials share one copy.
 * Enabling or disabling the component toggles every tracked renderer, and Clear, which also runs
 * on destroy, destroys the instances this component created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.ActorSystem
{
    public class ActorRenderers : MonoBehaviour
    {
        [SerializeField]
        private List<Renderer>    renderers = new List<Renderer>();
        [SerializeField]
        private List<Material>    materials = new List<Material>();
        [SerializeField]
        private List<Material>    shareds = new List<Material>();

        /// <summary>
        /// Adds a new component to owner. Its lists stay empty until Setup or Add is called.
        /// </summary>
        public static ActorRenderers Create(GameObject owner)
        {
            return owner.AddComponent<ActorRenderers>();
        }

        // active が false になると、子の renderers は無効化される
        // active が true になっても、renderers は無効になる(UI等では有効になるかもしれない)ので、有効化しておく
        void OnEnable()
        {
            for (int i = 0; i < renderers.Count; ++i)
            {
                renderers[i].enabled = true;
            }
        }

        void OnDisable()
        {
            for (int i = 0; i < renderers.Count; ++i)
            {
                renderers[i].enabled = false;
            }
        }

        void OnDestroy()
        {
            Clear();
        }

        /// <summary>
        /// レンダラー、マテリアルの設定
        /// </summary>
        public void Setup()
        {
            // The default overload skips inactive children. Calling Setup twice adds each renderer
            // to the list again, though its materials are still reused by name.
            var childRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < childRenderers.Length; ++i)
            {
                Add(childRenderers[i]);
            }
        }

        /// <summary>
        /// レンダラー、マテリアルのクリア
        /// </summary>
        public void Clear()
        {
            // Only the instances in materials are destroyed. The entries in shareds are asset
            // references and are just dropped. DestroyImmediate removes the instances at once
            // rather than at the end of the frame.
            renderers.Clear();
            for (int i = 0; i < materials.Count; ++i)
            {
                DestroyImmediate(materials[i]);
            }
            materials.Clear();
            shareds.Clear();
        }

        /// <summary>
        /// 指定したレンダラーにマテリアルの割当
        /// </summary>
        public void Add(Renderer renderer)
        {
            renderers.Add(renderer);
            // Each shared slot is replaced by its registered instance. For example, slots [A, B,
            // A] become [A', B', A'], and A' is created only once.
            renderer.materials = Array.ConvertAll(renderer.sharedMaterials, i => Register(i));
            // Matches the component's own enabled state, so a renderer added while the component
            // is disabled stays hidden until OnEnable.
            renderer.enabled    = enabled;
        }

        /// <summary>
        /// レンダラー取得
        /// </summary>
        public Renderer GetRenderer(string rendererName)
        {
            // Returns the first tracked renderer whose GameObject has that name, or null if there
            // is none.
            return renderers.Find(i => i.name == rendererName);
        }

        /// <summary>
        /// レンダラー配列
        /// </summary>
        public IEnumerable<Renderer> Renderers { get { return renderers; } }

        /// <summary>
        /// 指定されたマテリアルのインスタンスを登録
        /// </summary>
        public Material Register(Material sharedMaterial)
        {
            // Lookup is by name, not by reference. A different shared material with the same name
            // returns the existing instance and is not added to shareds.
            var material = materials.Find(i => i.name == sharedMaterial.name);
            if (material == null)
            {
                shareds.Add(sharedMaterial);
                material = Instantiate(sharedMaterial);
                // Instantiate appends "(Clone)" to the name. Restoring the name keeps the name
                // lookups in Register, GetMaterial and GetShared matching the shared asset's name.
                material.name = sharedMaterial.name;
                materials.Add(material);
            }
            return material;
        }

        public Material GetMaterial(string materialName)
        {
            return materials.Find(i => i.name == materialName);
        }
        
        public Material GetMaterialBySuffix(string suffix)
        {
            // Returns the first instance, in registration order, whose name ends with suffix, or
            // null if none does.
            return materials.Find(i => i.name.EndsWith(suffix));
        }    
        public Material Find(Predicate<Material> predicate)
        {
            return materials.Find(predicate);
        }

        public IEnumerable<Material> Materials
        {
            get { return materials; }

        }

        public Material GetShared(string materialName)
        {
            // Searches the original shared assets rather than the instances, for example to read
            // values that have not been edited.
            return shareds.Find(i => i.name == materialName);
        }
    }
}
