/*
 * Drives the dessert level's scene. Init sets the two background sprites, then dresses the
 * princess from the choices saved in GameData. The hover handlers change the table decorations
 * when a dragged tool reaches its target. A saved index of 0 keeps the scene's default part, and
 * any other value N loads an image whose name ends in N, so each changed part needs a matching
 * numbered file. Each decoration handler plays a voice clip, clears the tool's indicators, ends
 * its drag and calls the matching Change method with variant 1; that method plays the shiny sound
 * and loads the new sprite, and all but ChangeFruit also play a particle burst.
 */
using Bones2D;
using DG.Tweening;
using UnityEngine;

namespace QUAROBEX
{
/// <summary>
/// Has no Unity lifecycle methods of its own, so nothing here runs until DessertManager.Init calls
/// Init.
/// </summary>
public class DessertController : MonoBehaviour
{
    /// <summary>
    /// DessertUiController fades out and destroys bg1 at dialogue index 3 and later hides bg1's
    /// parent. bg1 must therefore have a parent object. Nothing here touches bg2 after Init.
    /// </summary>
    public SpriteRenderer bg1;
    public SpriteRenderer bg2;

    /// <summary>
    /// Its children are addressed by position: ChangeFruit(i) writes to child i - 1, so the child
    /// order must follow the fruit file numbering.
    /// </summary>
    public Transform fruit;
    public SpriteRenderer food;
    public SpriteRenderer flower;
    public SpriteRenderer candelabrum;

    /// <summary>
    /// Each one is played by its matching Change method just before the new sprite is requested.
    /// </summary>
    public ParticleSystem foodParticle;
    public ParticleSystem flowerParticle;
    public ParticleSystem candelabrumParticle;

    /// <summary>
    /// Must carry an Armature component and MeshRenderers at slots/earring/earring,
    /// slots/hair_under/hair_under and slots/hair_upper/hair_upper. LoadDressup hides those meshes
    /// once the replacement sprites have loaded.
    /// </summary>
    public Transform princess;
    public SpriteRenderer eyelash;
    public SpriteRenderer eyeshadow;
    public SpriteRenderer eyeliner;
    /// <summary>
    /// Only leftEyeball is loaded from a file; rightEyeball receives the same sprite in that load's
    /// callback.
    /// </summary>
    public SpriteRenderer leftEyeball;
    public SpriteRenderer rightEyeball;
    public SpriteRenderer rightEarings;
    public SpriteRenderer leftEarings;
    public SpriteRenderer hairBack;
    public SpriteRenderer hairFront;
    public SpriteRenderer fringe;
    public SpriteRenderer fringeShadow;
    public SpriteRenderer dress;
    public SpriteRenderer dressBack;
    public SpriteRenderer shoes;

    /// <summary>
    /// The backgrounds are fetched through GetAsset and assigned right away. LoadDressup only
    /// starts sprite loads, and their callbacks run when each load completes.
    /// </summary>
    public void Init()
    {
        bg2.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv7.png",
                                                  ResManager.AssetPath.StreamingAssets).sprite;
		bg1.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv5_1.png",
                                                            ResManager.AssetPath.StreamingAssets).sprite;
        LoadDressup();
    }

    /// <summary>
    /// Each GameData index is handled on its own, and 0 skips the part. For example, hairIndex 3
    /// loads Dressup/hair3.png into hairFront, loads the fringe shadow and deactivates hairBack,
    /// because only styles 1 and 2 use the back layer.
    /// </summary>
    private void LoadDressup()
    {
        if (GameData.Instance.earingsIndex != 0)
        {
            // Both earrings use the same file, but only the right-ear load's callback hides the
            // armature's own earring mesh.
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Dressup/earings" + GameData.Instance.earingsIndex + ".png",
                                              rightEarings,
                                              () =>
                                              {
                                                  princess.Find("slots/earring/earring").GetComponent<MeshRenderer>().enabled = false;
                                              });
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Dressup/earings" + GameData.Instance.earingsIndex + ".png",
                                              leftEarings);
        }
        if (GameData.Instance.hairIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Dressup/hair" + GameData.Instance.hairIndex + ".png",
                                              hairFront,
                                              () =>
                                              {
                                                  // Both armature hair meshes are hidden, so only the
                                                  // loaded sprite hair remains visible.
                                                  princess.Find("slots/hair_under/hair_under").GetComponent<MeshRenderer>().enabled = false;
                                                  princess.Find("slots/hair_upper/hair_upper").GetComponent<MeshRenderer>().enabled = false;
                                              });

            // The fringe shadow is loaded whenever any hair style is chosen, whatever the value of
            // fringeIndex.
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Dressup/fringe_shadow.png",
                                              fringeShadow);
            // Every other style deactivates hairBack explicitly, so the layer's state in the scene
            // never carries over.
            if (GameData.Instance.hairIndex == 1 || GameData.Instance.hairIndex == 2)
            {
                hairBack.gameObject.SetActive(true);
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                                  FileUtil.pathPrex + "Dressup/hairBack.png",
                                                  hairBack);
            }
            else
            {
                hairBack.gameObject.SetActive(false);
            }
        }

        if (GameData.Instance.fringeIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Dressup/fringe" + GameData.Instance.fringeIndex + ".png",
                                              fringe);
        }

        if (GameData.Instance.dressIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Dressup/dress" + GameData.Instance.dressIndex + ".png",
                                              dress);
            // Dresses 3 and 4 have a back piece with a _1 suffix; for example, dressIndex 4 loads
            // dress4.png and dress4_1.png. Every other dress deactivates dressBack.
            if (GameData.Instance.dressIndex == 3 || GameData.Instance.dressIndex == 4)
            {
                dressBack.gameObject.SetActive(true);
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                                  FileUtil.pathPrex + "Dressup/dress" + GameData.Instance.dressIndex + "_1.png",
                                                  dressBack);
            }
            else
            {
                dressBack.gameObject.SetActive(false);
            }
        }

        if (GameData.Instance.shoesIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Dressup/shoes" + GameData.Instance.shoesIndex + ".png",
                                              shoes);
        }

        if (GameData.Instance.eyeballIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Makeup/eyeball" + GameData.Instance.eyeballIndex + ".png",
                                              leftEyeball,
                                              () =>
                                              {
                                                  // Runs after the left eye's sprite has been set, so
                                                  // both eyes show the same loaded sprite from a
                                                  // single load call.
                                                  rightEyeball.sprite = leftEyeball.sprite;
                                              });
        }

        if (GameData.Instance.eyelashIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Makeup/eyelash" + GameData.Instance.eyelashIndex + ".png",
                                              eyelash);
        }

        if (GameData.Instance.eyeshadowIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Makeup/eyeshadow" + GameData.Instance.eyeshadowIndex + ".png",
                                              eyeshadow);
        }

        if (GameData.Instance.eyelinerIndex != 0)
        {
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                              FileUtil.pathPrex + "Makeup/eyeliner" + GameData.Instance.eyelinerIndex + ".png",
                                              eyeliner);
        }

        // Lipstick changes the armature's mesh attachments instead of a SpriteRenderer. The bottom
        // texture goes to mouth1 and the top texture to mouth2 through Armature.ChangeSpriteMesh,
        // and each callback runs when its texture is ready.
        if (GameData.Instance.lipstickIndex != 0)
        {
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/mouthButtom" +
                                                                GameData.Instance.lipstickIndex + ".png",
                                                                (obj) =>
                                                               {
                                                                   princess.GetComponent<Armature>()
                                                                   .ChangeSpriteMesh("mouth1", obj, null, true);
                                                               });
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/mouthTop" +
                                                                GameData.Instance.lipstickIndex + ".png",
                                                                (obj) =>
                                                               {
                                                                   princess.GetComponent<Armature>()
                                                                   .ChangeSpriteMesh("mouth2", obj, null, true);
                                                               });
        }
    }

    /// <summary>
    /// Called when the fruit tool reaches its target. The dragger's OnEndDrag is called directly
    /// with null, releasing the tool before the fruit changes.
    /// </summary>
    public void OnFruitToolHover(CollisionTriggerTool tool)
    {
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level7/fruit");
        tool.removeIndicators();
        tool.drager.OnEndDrag(null);
        ChangeFruit(1);
    }

    /// <summary>
    /// i is 1-based: i = 2 loads Dessert/fruit2.png into child index 1. i must lie between 1 and
    /// fruit's child count, or GetChild throws.
    /// </summary>
    public void ChangeFruit(int i)
    {
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny", volume: 1);
        SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                          FileUtil.pathPrex + "Dessert/fruit" + i + ".png",
                                          fruit.GetChild(i - 1).GetComponent<SpriteRenderer>());
    }

	/// <summary>
	/// The target here is whatever collider the tool is currently touching. That object's own
	/// SpriteRenderer gets the salad sprite, and the tool is finished in this handler.
	/// </summary>
	public void OnSaladToolHover(CollisionTriggerTool tool)
	{
		AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level7/salad");
		tool.removeIndicators();
		tool.drager.OnEndDrag(null);
		AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny", volume: 1);
		SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
			FileUtil.pathPrex + "Dessert/salad.png",
			tool.currentCollider.gameObject.GetComponent<SpriteRenderer>());
		tool.FinishTool();
	}

    /// <summary>
    /// Follows the same sequence as the fruit handler and always picks food variant 1.
    /// </summary>
    public void OnFoodToolHover(CollisionTriggerTool tool)
    {
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level7/food");
        tool.removeIndicators();
        tool.drager.OnEndDrag(null);
        ChangeFood(1);
    }

    /// <summary>
    /// The particle burst starts before the sprite request, so it plays whatever the result of the
    /// load.
    /// </summary>
    public void ChangeFood(int i)
    {
        foodParticle.Play();
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny", volume: 1);
        SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                          FileUtil.pathPrex + "Dessert/food" + i + ".png",
                                          food);
    }

    /// <summary>
    /// Same pattern, always picking flower variant 1.
    /// </summary>
    public void OnFlowerToolHover(CollisionTriggerTool tool)
    {
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level7/flower");
        tool.removeIndicators();
        tool.drager.OnEndDrag(null);
        ChangeFlower(1);
    }

    public void ChangeFlower(int i)
    {
        flowerParticle.Play();
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny", volume: 1);
        SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                          FileUtil.pathPrex + "Dessert/flower" + i + ".png",
                                          flower);
    }

    /// <summary>
    /// Same pattern; the voice clip is named candle while the sprites use candelabrum.
    /// </summary>
    public void OnCandelabrumToolHover(CollisionTriggerTool tool)
    {
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level7/candle");
        tool.removeIndicators();
        tool.drager.OnEndDrag(null);
        ChangeCandelabrum(1);
    }

    /// <summary>
    /// i = 2 loads Dessert/candelabrum2.png into the single candelabrum renderer.
    /// </summary>
    public void ChangeCandelabrum(int i)
    {
        candelabrumParticle.Play();
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny", volume: 1);
        SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                          FileUtil.pathPrex + "Dessert/candelabrum" + i + ".png",
                                          candelabrum);
    }
}
}
