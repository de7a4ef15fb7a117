/*
 * Gives this object's renderers private copies of the configured materials and tints them grey by
 * one minus the sum of a battle-driven base scale and an adjustable rate. Awake clones and swaps
 * the materials. Start uses UniRx per-frame polling to watch the dance battle state and both scale
 * values, recoloring whenever either scale changes. OnDestroy destroys the clones.
 */
using ValdeNor.Cutscene;
using ValdeNor.DanceBattle;
using System;
using UniRx;
using UnityEngine;

namespace ValdeNor.Field
{
	public class FieldController : MonoBehaviour
	{
        private float baseColorScaleRate = 0;
        private float baseColorScale = 0;
		[SerializeField]
		Material[] m_materials;
		[SerializeField]
		Renderer[] m_renderers;

		Material[] m_instances;
		int m_colorID;

        float colorSccaleRate = 0;
        public float ColorScaleRate{
            get{ return colorSccaleRate; }
            set{ colorSccaleRate = value; }
        }

        public float BaseColorScale{
            get{ return baseColorScale; }
        }


		void Awake()
		{
			// Clones keep the same index as their source in m_materials, which GetMaterial relies
			// on.
			m_instances =
				Array.ConvertAll(m_materials, InstantiateMaterial);

			foreach (var renderer in m_renderers) {
				if (renderer == null)
					continue;
				// Each shared material is swapped for its clone by reference match; one not listed
				// in m_materials becomes null.
				renderer.materials = Array.ConvertAll(
					renderer.sharedMaterials, GetMaterial);
			}

			// The property ID must be cached before the first UpdateMaterialColor call.
			m_colorID = Shader.PropertyToID("_Color");
			UpdateMaterialColor();
		}

        void Start(){

            //ステート監視
            var stateChange = this.ObserveEveryValueChanged(_ => DanceBattleMain.CurrentState)
                .Subscribe(state => {
                    //配色変更
                    baseColorScaleRate = CutsceneData.BaseColorScale;
                    // && binds tighter than ||, so the base scale applies during
                    // PlayerKillerTrick, or during RivalKillerTrick only when ShowRival is true;
                    // other states give 0.
                    baseColorScale = state == DanceBattleState.PlayerKillerTrick || DanceBattleMain.ShowRival && state == DanceBattleState.RivalKillerTrick ?baseColorScaleRate : 0f;
                })            
                .AddTo(this.gameObject);//イベントがなくなったときに、対象のオブジェクトが破棄されていたら、自動でイベントを解除する
            
            //ベースの色が変わった時に発行
            var baseColorScaleChange = this.ObserveEveryValueChanged(_ => baseColorScale)
                .Subscribe(rate => {
                    //配色変更
                    UpdateMaterialColor();
                })            
                .AddTo(this.gameObject);//イベントがなくなったときに、対象のオブジェクトが破棄されていたら、自動でイベントを解除する

            //色つける割合変わった時に発行
            var colorScaleChange = this.ObserveEveryValueChanged(_ => ColorScaleRate)
                .Subscribe(rate => {
                    //配色変更
                    UpdateMaterialColor();
                })            
                .AddTo(this.gameObject);//イベントがなくなったときに、対象のオブジェクトが破棄されていたら、自動でイベントを解除する
                }

		void OnDestroy()
		{
			if (m_instances == null)
				return;

			for (int i = 0; i < m_instances.Length; ++i)
				DestroyImmediate(m_instances[i]);
			m_instances = null;
		}

		static Material InstantiateMaterial(Material origin)
		{
			return Instantiate(origin);
		}

		Material GetMaterial(Material origin)
		{
			int index = Array.IndexOf(m_materials, origin);
			return (0 <= index) ? m_instances[index] : null;
		}

		void UpdateMaterialColor()
		{
            // E.g. base scale 0.3 and rate 0.2 give grey 0.5 with alpha 1; only the cloned
            // materials in m_instances are tinted.
            float gScale = 1f - (BaseColorScale + ColorScaleRate);
            Color color = new Color(gScale,gScale,gScale);
            foreach (var material in m_instances)
				material.SetColor(m_colorID, color);
		}
	}
}
