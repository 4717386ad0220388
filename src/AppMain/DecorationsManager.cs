using System.Collections.Generic;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

namespace AppMain
{
	/// <summary>
	/// Shows the stage's stickers. Each saved DecConfig puts its decoration's picture (or video) on one of two
	/// screen canvases: the back one, between the background (BackgroundCanvas, plane distance 500) and the role,
	/// takes negative layers; the fore one, over the role, takes layer 0 and up. The sticker sits at the config's
	/// position (from the canvas centre), rotation, scale and size, as UIModifyTransformWithDrag leaves them, and
	/// stays hidden while its config is hidden.
	/// </summary>
	public class DecorationsManager
	{
		static GameObject backCanvas;
		static GameObject foreCanvas;

		/// <summary>
		/// The configs on show: the scene cache's own list, so what changes in it is saved with the cache.
		/// </summary>
		static List<DecConfig> decConfigs = new List<DecConfig>();
		static List<GameObject> decObjs = new List<GameObject>();

		/// <summary>
		/// Start-up: makes the two canvases, with no sticker on them yet.
		/// </summary>
		public static void init()
		{
			backCanvas = CreateCanvas("DecorationsBack", RenderMode.ScreenSpaceCamera);
			foreCanvas = CreateCanvas("DecorationsFore", RenderMode.ScreenSpaceOverlay);
		}

		static GameObject CreateCanvas(string name, RenderMode renderMode)
		{
			var go = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
			var canvas = go.GetComponent<Canvas>();
			canvas.renderMode = renderMode;
			canvas.worldCamera = Camera.main;
			// The back canvas lies in front of the background canvas and behind the role; an overlay canvas ignores it.
			canvas.planeDistance = 400;
			return go;
		}

		/// <summary>
		/// Replaces the stickers on show with the given configs. Lower layers are placed first, so a higher layer
		/// lies over them on its canvas. A config whose decoration is no longer in SceneData shows nothing.
		/// </summary>
		public static void ActiveDecConfig(List<DecConfig> configs)
		{
			foreach (var obj in decObjs)
			{
				Object.Destroy(obj);
			}
			decObjs.Clear();
			decConfigs = configs;
			foreach (var config in decConfigs.OrderBy(f => f.layer))
			{
				var dec = SceneData.data.FindDecItem(config.decId);
				if (dec == null)
				{
					continue;
				}
				decObjs.Add(CreateDecObj(dec, config));
			}
		}

		static GameObject CreateDecObj(Decoration dec, DecConfig config)
		{
			var go = new GameObject(config.id, typeof(RectTransform));
			var rect = go.GetComponent<RectTransform>();
			rect.SetParent((config.IsFore() ? foreCanvas : backCanvas).transform, false);
			rect.anchoredPosition = config.pos;
			rect.localEulerAngles = config.rot;
			rect.localScale = config.scale;
			rect.sizeDelta = new Vector2(config.width, config.height);

			string mediaPath = dec.mediaPath;
			string mediaType = dec.mediaType;
			// An event sticker is restored at its first stage, whose picture carries the stage id.
			var eventDec = dec as EventDecoration;
			if (eventDec != null && eventDec.StageCount > 0)
			{
				int stage = eventDec.GetStageIndex(0);
				mediaPath = eventDec.GetDecMatPath(stage);
				mediaType = eventDec.decMats.First(f => f.id == stage).mediaType;
			}

			if (mediaType == Decoration.DecMediaType.Mov.ToString())
			{
				var player = go.AddComponent<MediaPlayer>();
				player.m_Loop = true;
				var display = go.AddComponent<DisplayUGUI>();
				display.CurrentMediaPlayer = player;
				player.OpenVideoFromFile(FileLocation.AbsolutePathOrURL, mediaPath, true);
			}
			else
			{
				go.AddComponent<RawImage>().texture = LoadUtils.loadTexture(mediaPath, false);
			}
			go.SetActive(!config.isHide);
			return go;
		}

		/// <summary>
		/// Shows or hides all stickers at once (the face-build editor hides them while it is open). Showing them
		/// again leaves the hidden configs hidden.
		/// </summary>
		public static void ShowDecConfigs(bool show)
		{
			backCanvas.SetActive(show);
			foreCanvas.SetActive(show);
		}
	}
}
