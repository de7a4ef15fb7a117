/*
 * Drives per-actor shader values on every material of the actor, also in edit mode. OnEnable
 * writes the skin colors and grayscale ranges. Each LateUpdate finds a camera that renders this
 * object's layer and measures how large one hips-local unit appears on screen. It then sets
 * _Outline_Scale to the inverse of that size, clamped and multiplied by OutlineScale. The cheek
 * alpha goes only to the material chosen with SetCheekMaterialName.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.ShadingModule
{
    /// <summary>
    /// アクターのシェーディングを制御するクラス
    /// </summary>
    [ExecuteInEditMode]
    public class ActorShadingController : MonoBehaviour
    {
        /// <summary>
        /// シェード用共通パラメータ
        /// </summary>
        [SerializeField]
        private ActorShadingCommonParam commonParam = default;

        /// <summary>
        /// スキンパラメータ
        /// </summary>
        [SerializeField]
        private ActorShadingParam param = default;

        /// <summary>
        /// アウトライン倍率のシェーダーID
        /// </summary>
        private int outlineScaleID;

        /// <summary>
        /// 対象の描画カメラです
        /// </summary>
        private Camera targetCamera;

        /// <summary>
        /// ボーントランスフォーム
        /// </summary>
        private Transform bone;

        /// <summary>
        /// レンダラーデータ
        /// </summary>
        private ActorRenderers renderers;

        /// <summary>
        /// 追加表現用頬加工マテリアル
        /// </summary>
        private Material cheekMaterial;

        /// <summary>
        /// 頬の適応係数のキャッシュ
        /// </summary>
        private int cheekID;

        /// <summary>
        /// 頬の適応係数のキャッシュ(エディター用)
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)]
        private float cheekWeight = 0.0f;

        /// <summary>
        /// アウトライン倍率
        /// </summary>
        private float outlineScale = 1.0f;

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public static ActorShadingController Create(
            GameObject owner,
            ActorShadingCommonParam commonParam,
            ActorShadingParam param,
            ActorSkeleton skeleton,
            ActorRenderers renderers)
        {
            var controller = owner.AddComponent<ActorShadingController>();
            controller.Init(commonParam, param, skeleton, renderers);

            return controller;
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        private void Init(ActorShadingCommonParam commonParam, ActorShadingParam param, ActorSkeleton skeleton, ActorRenderers renderers)
        {
            this.commonParam = commonParam;
            this.param = param;
            // If "chr_Hips" is missing, bone is null and OnEnable turns the component off.
            bone = skeleton["chr_Hips"];
            this.renderers = renderers;

            // AddComponent already ran Awake and OnEnable before Init, while bone was still null,
            // so the component disabled itself. Re-enabling here runs OnEnable again with the
            // references set.
            enabled = true;
        }

        private void Awake()
        {
            // Shader ids are cached in Awake, before OnEnable and LateUpdate use them.
            outlineScaleID = Shader.PropertyToID("_Outline_Scale");
            cheekID = Shader.PropertyToID("_CheekAlpha");
        }

        private void OnEnable()
        {
            if (!bone || renderers == null)
            {
                enabled = false;
                return;
            }

            UpdateSkinColor();
        }

        private void LateUpdate()
        {
            // The cached camera is kept while its culling mask still includes this layer.
            // Otherwise the first matching camera is taken, and if none is found the outline is
            // not updated this frame.
            if (targetCamera == null || !IsTarget(targetCamera))
            {
                targetCamera = System.Array.Find(Camera.allCameras, IsTarget);

                if (targetCamera == null)
                {
                    return;
                }
            }

            var scale = GetOutlineScale() * outlineScale;

            foreach (var material in renderers.Materials)
            {
                material.SetFloat(outlineScaleID, scale);
            }
        }

        /// <summary>
        /// アウトライン倍率の取得
        /// </summary>
        private float GetOutlineScale()
        {
            // Combines bone local space, camera view and projection. MultiplyPoint divides by w,
            // so the results are normalized device coordinates.
            var matrix =
                targetCamera.projectionMatrix *
                targetCamera.worldToCameraMatrix *
                bone.localToWorldMatrix;

            Vector2 origin = matrix.MultiplyPoint(new Vector3(0.0f, 0.0f, 0.0f));
            Vector2 up = matrix.MultiplyPoint(new Vector3(0.0f, 1.0f, 0.0f));

            // A unit that appears 0.5 long gives 2. One that appears 0.2 long gives 5, which the
            // default max clamps to 3, and a zero length gives infinity, which also clamps to the
            // max.
            var scale = 1.0f / (origin - up).magnitude;

            return Mathf.Clamp(scale, commonParam.outlineScaleMin, commonParam.outlineScaleMax);
        }

        /// <summary>
        /// 引数のカメラが対象カメラであるか
        /// </summary>
        private bool IsTarget(Camera camera)
        {
            // Tests this object's layer bit in the mask; for example, layer 8 tests bit 256.
            return (camera.cullingMask & (1 << gameObject.layer)) != 0;
        }

        public Camera GetCamera()
        {
            return targetCamera;
        }

        /// <summary>
        /// アウトラインの倍率スケール
        /// </summary>
        public float OutlineScale
        {
            get
            {
                return outlineScale;
            }
            set
            {
                // Negative values are stored as 0.
                outlineScale = Mathf.Max(0.0f, value);
            }
        }

        /// <summary>
        /// 肌色の更新
        /// </summary>
        public void UpdateSkinColor()
        {
            // Ids are looked up on every call. The method is public, so it can be rerun after
            // param or commonParam change.
            var skinColor0Light = Shader.PropertyToID("_SkinColor0_Light");
            var skinColor0Dark = Shader.PropertyToID("_SkinColor0_Dark");
            var skinColor1Light = Shader.PropertyToID("_SkinColor1_Light");
            var skinColor1Dark = Shader.PropertyToID("_SkinColor1_Dark");

            var skinColor0GrayMin = Shader.PropertyToID("_SkinColor0_GrayMin");
            var skinColor0GrayAmp = Shader.PropertyToID("_SkinColor0_GrayAmp");
            var skinColor1GrayMin = Shader.PropertyToID("_SkinColor1_GrayMin");
            var skinColor1GrayAmp = Shader.PropertyToID("_SkinColor1_GrayAmp");

            float skin0GrayMin;
            float skin0GrayAmp;
            CalcGrayscaleColorParam(commonParam.color0Light, commonParam.color0Dark, out skin0GrayMin, out skin0GrayAmp);
            float skin1GrayMin;
            float skin1GrayAmp;
            CalcGrayscaleColorParam(commonParam.color1Light, commonParam.color1Dark, out skin1GrayMin, out skin1GrayAmp);

            foreach (var material in renderers.Materials)
            {
                material.SetColor(skinColor0Light, param.skinColor0Light);
                material.SetColor(skinColor0Dark, param.skinColor0Dark);
                material.SetColor(skinColor1Light, param.skinColor1Light);
                material.SetColor(skinColor1Dark, param.skinColor1Dark);

                material.SetFloat(skinColor0GrayMin, skin0GrayMin);
                material.SetFloat(skinColor0GrayAmp, skin0GrayAmp);
                material.SetFloat(skinColor1GrayMin, skin1GrayMin);
                material.SetFloat(skinColor1GrayAmp, skin1GrayAmp);
            }
        }

        private static void CalcGrayscaleColorParam(Color light, Color dark, out float min, out float amp)
        {
            var light_gray = GrayScaleLinerlize(light);
            var dark_gray = GrayScaleLinerlize(dark);

            min = Mathf.Min(light_gray, dark_gray);
            // For each pair, min is the lower of the two grays and amp is their gap, floored at
            // 0.01. Identical light and dark grays give amp 0.01, not 0.
            amp = Mathf.Max(0.01f, Mathf.Max(light_gray, dark_gray) - min);
        }

        public static float GrayScaleLinerlize(Color color)
        {
            var tmp = color;
            // Weights green at 2 and subtracts red and blue, so the result can leave 0..1; pure
            // green gives 2 and pure red gives -0.7. The gray is converted from gamma to linear,
            // and its red channel is returned.
            var d = 2.0f * tmp.g - 0.7f * tmp.r - 0.3f * tmp.b;
            var tmpColor = new Color(d, d, d);
            return tmpColor.linear.r;
        }

        /// <summary>
        /// 頬の加工制御用オブジェクトの取得
        /// </summary>
        public void SetCheekMaterialName(string materialName)
        {
            // When a material with that name exists, the current cheekWeight is applied at once.
            // Otherwise cheekMaterial stays null, and later weight changes are only stored.
            cheekMaterial = renderers.GetMaterial(materialName);

            if (cheekMaterial)
            {
                cheekMaterial.SetFloat(cheekID, cheekWeight);
            }
        }

        /// <summary>
        /// 頬の加工度係数プロパティ
        /// </summary>
        public float CheekWeight
        {
            get { return cheekWeight; }
            set
            {
                var weight = Mathf.Clamp01(value);

                // After clamping, a value equal to the current weight skips the material write.
                if (Mathf.Approximately(cheekWeight, weight))
                {
                    return;
                }

                cheekWeight = weight;

                if (cheekMaterial)
                {
                    cheekMaterial.SetFloat(cheekID, cheekWeight);
                }
            }
        }
    }
}
