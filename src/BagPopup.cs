/*
 * Runs the bag-decorating popup, where each second bar drives one kind of edit. Picking a pigment
 * swaps the bag and belt art, and picking a line color sets the brush. Picking a figure swaps one
 * sprite, and each sticker becomes a draggable sprite. Update sends mouse input to the line
 * painter or the pigment painters, depending on which bar is the first child of secondContent, and
 * only while no IAP popup exists. Closing the popup copies the painted bag into the package scene,
 * swaps the strap to the chosen belt, finishes the tool, and saves a screenshot.
 */
namespace QUAROBEX
{
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;

	public class BagPopup : BasePopUp
	{
		public RectTransform pigmentIconsBar;
		public RectTransform lineColorIconsBar;
		public RectTransform figureIconsBar;
		public RectTransform stickerIconsBar;
		public RenderTexturePainter bagPainter;
		public RenderTexturePainter bagTempPainter;
		public RenderTexturePainter linePainter;
		/// <summary>
		/// Palette for OnChangePaintLineColor, which reads it with index - 1, so callers pass 1 to
		/// 6.
		/// </summary>
		private Color32[] lineColor = new Color32[]{
			new Color32(157,0,255,255),
			new Color32(255,81,0,255),
			new Color32(212,255,0,255),
			new Color32(56,236,169,255),
			new Color32(0,190,255,255),
			new Color32(255,0,67,255)
		};
		public SpriteRenderer belt;
		public SpriteRenderer figure;
		public Transform stickerContainer;
		public Transform hand;
		/// <summary>
		/// These three flags make the hint hand play only on the first sticker, the first pigment
		/// and the first brush color of this popup instance.
		/// </summary>
		private bool m_isAddedsticker;
		private bool m_firstClickPigment = true;
		private bool m_firstClickPaintingBrush = true;
		protected override void OnUnlockContents()
		{
			UnlockToolIcons(pigmentIconsBar);
			UnlockToolIcons(lineColorIconsBar);
			UnlockToolIcons(figureIconsBar);
			UnlockToolIcons(stickerIconsBar);
		}
		protected override void OnStart()
		{
			base.OnStart();
			// The belt starts as variant 1, matching the reset that Delete performs.
			belt.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "Package/belt1.png", ResManager.AssetPath.StreamingAssets).sprite;
		}
		protected override void OnShow()
		{
			base.OnShow();
			ShowSecondBar(pigmentIconsBar);
		}
		/// <summary>
		/// The index i picks bag{i}.png and belt{i}.png. The bag texture arrives through a callback
		/// and is set on both the bag painter and the temp painter. beltIndex is stored so OnClose
		/// can load the matching strap.
		/// </summary>
		public void OnChangeBagPainterTex(int i)
		{
			if (m_firstClickPigment)
			{
				ShowHand();
				m_firstClickPigment = false;
			}
			ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Package/bag" + i + ".png", (obj) =>
			{
				bagPainter.sourceTexture = obj;
				bagTempPainter.sourceTexture = obj;
			});
			GameData.Instance.beltIndex = i;
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/belt" + i + ".png", belt);
		}

		void Update()
		{
			// Line drawing runs only while the line color bar is the current first child of
			// secondContent.
			if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild(0) == lineColorIconsBar)
			{
				if (Input.GetMouseButton(0))
				{
					linePainter.Drawing(Input.mousePosition);
				}
				else if (Input.GetMouseButtonUp(0))
				{
					linePainter.EndDraw();
				}
			}
			if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild(0) == pigmentIconsBar)
			{
				// The temp painter is shown on press and hidden on release, so it exists only for
				// the length of a stroke.
				if (Input.GetMouseButtonDown(0))
				{
					bagTempPainter.gameObject.SetActive(true);
				}
				else if (Input.GetMouseButton(0))
				{
					// Each held frame, the temp painter draws with alpha blending. The blend is
					// then set back to One/Zero, and the temp canvas is stamped onto bagPainter's
					// render texture at the temp painter's screen position. Clearing the temp
					// canvas afterwards keeps each frame's mark from being stamped twice.
					// bagPainter.isErase is true only while the temp painter draws.
					bagPainter.isErase = true;
					bagTempPainter.canvasMat.SetFloat("_BlendSrc", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
					bagTempPainter.canvasMat.SetFloat("_BlendDst", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
					bagTempPainter.Drawing(Input.mousePosition);
					bagTempPainter.canvasMat.SetFloat("_BlendSrc", (float)UnityEngine.Rendering.BlendMode.One);
					bagTempPainter.canvasMat.SetFloat("_BlendDst", (float)UnityEngine.Rendering.BlendMode.Zero);
					bagPainter.isErase = false;
					bagPainter.ClickDraw(Camera.main.WorldToScreenPoint(bagTempPainter.transform.position), Camera.main, bagPainter.renderTexture, 1, bagTempPainter.canvasMat);
					bagTempPainter.ClearCanvas();
				}
				else if (Input.GetMouseButtonUp(0))
				{
					bagTempPainter.EndDraw();
					bagPainter.EndDraw();
					bagTempPainter.gameObject.SetActive(false);
				}
			}
		}

		public void OnChangePaintLineColor(int index)
		{
			if (m_firstClickPaintingBrush)
			{
				ShowHand();
				m_firstClickPaintingBrush = false;
			}
			// For example, index 1 selects lineColor[0].
			linePainter.penColor = lineColor[index - 1];
		}

		public void ShowHand()
		{
			hand.gameObject.SetActive(true);
			// The hand starts 0.5 units right of the sticker container at z 0. It tweens to local
			// (1, 1.5) over 1 second, plays 2 loops, and then hides itself.
			hand.position = new Vector3(stickerContainer.position.x + 0.5f, stickerContainer.position.y, 0);
			hand.DOLocalMove(new Vector2(1f, 1.5f), 1).SetLoops(2).OnComplete(() =>
				{
					hand.gameObject.SetActive(false);
				});
		}
		public void HideHand()
		{
			// Killing the tween stops it without running its OnComplete, so the hand is hidden
			// here directly.
			hand.DOKill();
			hand.gameObject.SetActive(false);
		}

		public void OnChangeFigure(int index)
		{
			string path = FileUtil.pathPrex + "Package/figure" + index + ".png";
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, path, figure);
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
		}

		public void Addsticker(GameObject go)
		{
			if (!m_isAddedsticker)
			{
				ShowHand();
				m_isAddedsticker = true;
			}

			// At most 20 stickers are allowed; beyond that only an error sound plays.
			if (stickerContainer.childCount < 20)
			{
				// The clone takes its sprite and name from the "Icon" child of the clicked button.
				Image image = go.transform.Find("Icon").GetComponent<Image>();
				GameObject clone = new GameObject(image.sprite.name);
				clone.transform.parent = stickerContainer;
				clone.transform.localPosition = Vector3.zero;
				clone.transform.localScale = Vector3.one;
				SpriteRenderer sr = clone.AddComponent<SpriteRenderer>();
				// The layer set here is the same one the drag raycast mask is built from, so the
				// new sprite can be picked up.
				clone.layer = LayerMask.NameToLayer("SpriteDragLayer");
				sr.sprite = image.sprite;
				sr.sortingLayerName = "UI";
				sr.sortingOrder = 8;
				BoxCollider2D boxCollider2D = clone.AddComponent<BoxCollider2D>();
				boxCollider2D.size = new Vector2(0.5f, 0.5f);
				boxCollider2D.isTrigger = true;
				SpriteDrag drager = clone.AddComponent<SpriteDrag>();
				drager.dragRayCastMask = 1 << LayerMask.NameToLayer("SpriteDragLayer");
				drager.dragCheckUGUI = false;
				drager.dragOffsetZ = -1;
				drager.isDragOriginPoint = true;
				drager.dragOffset = new Vector2(-0.15f, 0.15f);
				// When a drag ends, the drop point is tested against colliders on the UI layer. If
				// none is there, the sticker is removed.
				drager.OnEndDragAction += (obj) =>
				{
					obj.transform.localScale = Vector3.one;
					Collider2D[] col = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
					if (col == null || col.Length == 0)
					{
						Transform temp = obj.transform;
						GameObject.Destroy(obj);
						temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
							{
								GameObject.Destroy(temp.gameObject);
							});
					}
				};
				// While the sticker is over a UI collider it is held at scale 1.2. Elsewhere its
				// scale shifts each frame by a sine of the frame count, times 0.1.
				drager.OnDragAction += (obj) =>
				{
					Collider2D[] col = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
					if (col == null || col.Length == 0)
					{
						float scaleValue = Mathf.Sin(Time.frameCount) * 0.1f;
						drager.transform.localScale += new Vector3(scaleValue, scaleValue, 1);
					}
					else
					{
						obj.transform.localScale = Vector3.one * 1.2f;
					}
				};
			}
			else
			{
				AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/Error", 1f, 0.2f);
			}
		}

		public void Delete()
		{
			// Resets every edit: belt variant 1 with beltIndex 1, both canvases cleared, the
			// figure removed, all stickers destroyed and the second bar emptied.
			belt.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "Package/belt1.png", ResManager.AssetPath.StreamingAssets).sprite;
			GameData.Instance.beltIndex = 1;
			bagPainter.ClearCanvas();
			linePainter.ClearCanvas();
			figure.sprite = null;
			for (int i = 0; i < stickerContainer.childCount; i++)
			{
				Destroy(stickerContainer.GetChild(i).gameObject);
			}
			ClearSecondBarContent();
		}

		protected override void OnClose()
		{
			base.OnClose();
			// Instantiate copies the painters' shared parent together with its children, and the
			// copy is placed under the "Bag" object beside the scene belt.
			Transform bag = Instantiate(bagPainter.transform.parent);
			bag.parent = PackageManager.Instance.pageViewController.belt.transform.parent.Find("Bag");
			bag.localRotation = Quaternion.Euler(0, 0, 110);
			bag.localScale = Vector3.one * 0.00775f;
			bag.localPosition = new Vector3(3.58146f, 1.16718f, 90);
			// The copied renderers leave the UI sorting layer for Default so they draw as part of
			// the scene.
			foreach (var item in bag.GetComponentsInChildren<SpriteRenderer>())
			{
				item.sortingLayerName = "Default";
			}
			foreach (var item in bag.GetComponentsInChildren<RenderTexturePainter>())
			{
				item.sortingLayerName = "Default";
			}
			// The scene strap uses the same index as the last chosen belt, which is 1 after
			// Delete.
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/strap" + GameData.Instance.beltIndex + ".png", PackageManager.Instance.pageViewController.belt);
			PackageManager.Instance.uiController.bagTool.FinishTool();
			PackageManager.Instance.uiController.OtherToolsEnable();
			Debug.Log("--------");
			// The capture rect is turned on before Capture. The result is saved as bag.png, and
			// bagScreenShot records that it exists.
			PackageManager.Instance.uiController.screenCaptureRect.gameObject.SetActive(true);
			var sshot = PackageManager.Instance.uiController.screenCaptureRect.Capture();

			var bytes = sshot.EncodeToPNG();

			PackageManager.Instance.uiController.screenCaptureRect.SaveToLocal(bytes, "bag.png");
			GameData.Instance.bagScreenShot = true;
		}
	}
}
