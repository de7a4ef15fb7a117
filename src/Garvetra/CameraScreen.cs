/*
 * Renders a camera into a RenderTexture shown on a RawImage, sized from a shared quality level's
 * height and the image's aspect. Init only stores the height until Start has run; after that each
 * call rebuilds the texture, and SetQualityLevel pushes a new height to every loaded instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garvetra
{
	public class CameraScreen : MonoBehaviour
	{
		enum Depth
		{
			None = 0,
			_16 = 16,
			_24 = 24,
		}

		[SerializeField] Camera m_camera;
		[SerializeField] RenderTextureFormat m_format;
		[SerializeField] Depth m_depth;
		[SerializeField] RawImage m_image;

		RenderTexture m_target;
		bool m_started;
		int m_height;

		static int s_qualityLevelIndex;

		public static void SetQualityLevel(int index)
		{
			s_qualityLevelIndex = index;
			var height = CameraScreenSettings.Instance.GetResolution(s_qualityLevelIndex);
            var list = FindObjectsOfType<CameraScreen>();
			foreach (var camera in list)
            {
				camera.Init(height);
			}
		}

		public static int GetQualityLevel()
		{
			return s_qualityLevelIndex;
		}

		void Awake()
		{
			if (m_camera == null) {
				m_camera = Camera.main;
			}
		}

		void Start()
		{
			m_started = true;
			// A height already stored by SetQualityLevel before Start is kept; otherwise it is
			// looked up from the current quality level.
			if (m_height == 0) {
				m_height = CameraScreenSettings.Instance.GetResolution(s_qualityLevelIndex);
			}
			Init(m_height);
		}

		void OnDestroy()
		{
			Clear();
		}

		public void Clear()
		{
			// Detaches the image and camera only where they still use this texture, then destroys
			// it.
			if (m_image.texture == m_target) {
				m_image.enabled = false;
				m_image.texture = null;
			}
			if (m_camera.targetTexture == m_target) {
				m_camera.targetTexture = null;
			}
			if (m_target) {
				DestroyImmediate(m_target, true);
				m_target = null;
			}
		}

		public void Init(int height)
		{
			m_height = height;

			if (!m_started)
				return;

			Clear();
			var imageAspect = GetImageAspect();
			// Width follows the image's shape, e.g. a 1920x1080 rect with height 540 gives width
			// 960.
			var width = Mathf.RoundToInt(imageAspect * height);
			m_target = new RenderTexture(
				width, height, (int)m_depth, m_format);
			m_target.name = "CameraScreen";

			m_camera.targetTexture = m_target;

			m_image.texture = m_target;
			m_image.enabled = true;
		}

		float GetImageAspect()
		{
			var corners = new Vector3[4];
			m_image.GetComponent<RectTransform>().GetLocalCorners(corners);
			return (corners[2].x - corners[0].x) / (corners[1].y - corners[3].y);
		}
	}
}
