/*
 * Runs the end-of-level unlock effects and the GUI's window and screen transitions as coroutines
 * on the shared GuiManager state. A factory sequence swaps highlight and default materials between
 * two meshes at shrinking intervals, then fades them out. A victory sequence pans the camera and
 * loads the map menu. The unlock window is built from the current level's data row, sized for the
 * camera offsets and localised. The toggle coroutines treat a layer or a y position as the
 * open/closed state, so each call reverses the previous one. Those that move windows block input
 * with noButtons and restore buttonLayer and backButtonProcedure when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour
{
    /// <summary>
    /// Total delay before the fade is 3.4 s: 0.2 + 0.1, then fifteen swaps whose gaps shrink 0.35,
    /// 0.35, 0.3, 0.3, 0.25, 0.25, 0.2 ×4, 0.15 ×2, 0.1 ×2. The last swap leaves Factory1
    /// highlighted and Factory2 on its default materials.
    /// </summary>
    IEnumerator SurvivalUnlock()
    {
        // Transform.Find returns null for a missing child, and the first use of that null throws,
        // so the prefab must contain all five of these children.
        var factoryBigmesh = GameManager.instance.factoryBig.Find("FactoryBigMesh");
        var factory1 = factoryBigmesh.Find("Factory1");
        var factory2 = factoryBigmesh.Find("Factory2");
        var shadow1 = factoryBigmesh.Find("Shadow1");
        var shadow2 = factoryBigmesh.Find("Shadow2");

        // The clip name is looked up on FactoryBigMesh's Animation component and must match it
        // exactly as written.
        factoryBigmesh.animation.Play("explotion");
        yield return new WaitForSeconds(0.2f);

        // The first explosion sounds before any highlight; after that, every swap plays the sound
        // at the factory that has just been highlighted.
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);
        yield return new WaitForSeconds(0.1f);
        // Each factory has its two material slots replaced together, so one is always highlighted
        // while the other shows its default pair.
        factoryMaterialHighlight(factory1);
        yield return new WaitForSeconds(0.35f);
        factoryMaterialDefault(factory1);
        factoryMaterialHighlight(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.position);
        yield return new WaitForSeconds(0.35f);
        factoryMaterialHighlight(factory1);
        factoryMaterialDefault(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);
        yield return new WaitForSeconds(0.3f);
        factoryMaterialDefault(factory1);
        factoryMaterialHighlight(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.position);
        yield return new WaitForSeconds(0.3f);
        factoryMaterialHighlight(factory1);
        factoryMaterialDefault(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);
        // Gaps now drop from 0.3 s to 0.25 s; together with the later 0.2, 0.15 and 0.1 steps this
        // speeds up the flashing toward the end.
        yield return new WaitForSeconds(0.25f);
        factoryMaterialDefault(factory1);
        factoryMaterialHighlight(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.position);
        yield return new WaitForSeconds(0.25f);
        factoryMaterialHighlight(factory1);
        factoryMaterialDefault(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);
        yield return new WaitForSeconds(0.2f);
        factoryMaterialDefault(factory1);
        factoryMaterialHighlight(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.position);
        yield return new WaitForSeconds(0.2f);
        factoryMaterialHighlight(factory1);
        factoryMaterialDefault(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);
        yield return new WaitForSeconds(0.2f);
        factoryMaterialDefault(factory1);
        factoryMaterialHighlight(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.position);
        yield return new WaitForSeconds(0.2f);
        factoryMaterialHighlight(factory1);
        factoryMaterialDefault(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);
        // Gaps of 0.15 s and then 0.1 s are the fastest swaps before the fade begins.
        yield return new WaitForSeconds(0.15f);
        factoryMaterialDefault(factory1);
        factoryMaterialHighlight(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.position);
        yield return new WaitForSeconds(0.15f);
        factoryMaterialHighlight(factory1);
        factoryMaterialDefault(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);
        yield return new WaitForSeconds(0.1f);
        factoryMaterialDefault(factory1);
        factoryMaterialHighlight(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.position);
        yield return new WaitForSeconds(0.1f);
        factoryMaterialHighlight(factory1);
        factoryMaterialDefault(factory2);
        AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.position);

        // Both shadows go to the hidden layer at once, before the alpha fade, rather than fading
        // with the meshes.
        shadow1.gameObject.layer = (int)layerTypes.hidden;
        shadow2.gameObject.layer = (int)layerTypes.hidden;

        // Renderer.materials hands back per-renderer material instances, so the fade alters copies
        // and not the shared highlight assets. Starting at alpha 1, about ten steps of 0.1 every
        // 0.05 s take roughly half a second; float rounding can add one more step.
        while (factory1.renderer.materials[0].color.a > 0f)
        {
            // renderer.material is the same instance as materials[0], so this takes the current
            // rgb and lowers alpha by 0.1.
            factory1.renderer.materials[0].color = new Color(factory1.renderer.material.color.r, factory1.renderer.material.color.g, factory1.renderer.material.color.b, factory1.renderer.material.color.a - 0.1f);
            factory1.renderer.materials[1].color = factory1.renderer.materials[0].color;
            // Factory2's slots take Factory1's whole colour, rgb included, not only its alpha, so
            // both meshes end up with matching colours.
            factory2.renderer.materials[0].color = factory1.renderer.materials[0].color;
            factory2.renderer.materials[1].color = factory1.renderer.materials[0].color;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// The sharedMaterials getter returns an array, and only assigning it back applies the change.
    /// The renderer must have at least two material slots, and both get the same highlight
    /// material.
    /// </summary>
    void factoryMaterialHighlight(Transform trans)
    {
        var mats = trans.renderer.sharedMaterials;
        mats[0] = PrefabManager.instance.guiMaterialHighlightBehind;
        mats[1] = PrefabManager.instance.guiMaterialHighlightBehind;
        trans.renderer.sharedMaterials = mats;
    }
    /// <summary>
    /// Restores the two-slot default: slot 0 gets the plain behind material and slot 1 the opaque
    /// one, the reverse of factoryMaterialHighlight.
    /// </summary>
    void factoryMaterialDefault(Transform trans)
    {
        var mats = trans.renderer.sharedMaterials;
        mats[0] = PrefabManager.instance.guiMaterialBehind;
        mats[1] = PrefabManager.instance.guiMaterialOpaqueBehind;
        trans.renderer.sharedMaterials = mats;
    }

    /// <summary>
    /// Timeline from start: children shown at 0 s, camera pan starts at 0.1 s, cheers at 0.6 s and
    /// 5.6 s, and the MapMenu load starts at 11.6 s.
    /// </summary>
    IEnumerator AnimalCheering()
    {
        // Every child under the object tagged unitVictory is activated. The tag must exist in the
        // scene, or the .transform access throws.
        var unitVictory = GameObject.FindGameObjectWithTag("unitVictory").transform;
        foreach (Transform child in unitVictory)
        {
            child.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.1f);
        // The pan runs on CameraController's own coroutine runner, to a target 18 units right of
        // the camera's current x.
        CameraController.instance.StartCoroutine(CameraController.instance.MoveToSmooth(CameraController.instance.thisTransform.position.x + 18f));
        yield return new WaitForSeconds(0.5f);
        AudioManager.instance.PlayCollection(audioTypes.animalCheer);
        yield return new WaitForSeconds(5f);
        AudioManager.instance.PlayCollection(audioTypes.animalCheer);
        yield return new WaitForSeconds(6f);
        // The scene load is started on GameManager, so it runs on that object rather than on this
        // GuiManager.
        GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
    }

    /// <summary>
    /// The new instance is kept in unlockWindow, and ToggleWindow checks that field to give this
    /// window no back action. Every field is filled from
    /// DataManager.levelDataList[GameManager.level]'s unlockKind and unlockType.
    /// </summary>
    void CreateUnlockWindow()
    {
        // The clone is placed at the prefab's own position with no rotation.
        unlockWindow = (Transform)Instantiate(PrefabManager.instance.unlockWindow, PrefabManager.instance.unlockWindow.position, Quaternion.identity);
        var titleT = unlockWindow.Find("Title");
        var textTitleT = unlockWindow.Find("TextTitle");
        var textT = unlockWindow.Find("Text");
        // Paths containing "/" walk nested children under Details.
        var detailsTextTitleT = unlockWindow.Find("Details/TextTitle");
        var detailsTextT = unlockWindow.Find("Details/Text");
        var detailsSpecialTitleT = unlockWindow.Find("Details/SpecialTitle");
        var detailsSpecialTextT = unlockWindow.Find("Details/SpecialText");
        var detailsPromotedTitleT = unlockWindow.Find("Details/Stats/LevelText");
        var hpT = unlockWindow.Find("Details/Stats/Hp");
        var dmgT = unlockWindow.Find("Details/Stats/Dmg");
        var portraitT = unlockWindow.Find("Details/PortraitContainer");

        TextMesh title = titleT.GetComponent<TextMesh>();
        TextMesh textTitle = textTitleT.GetComponent<TextMesh>();
        TextMesh text = textT.GetComponent<TextMesh>();
        TextMesh detailsTextTitle = detailsTextTitleT.GetComponent<TextMesh>();
        TextMesh detailsText = detailsTextT.GetComponent<TextMesh>();
        TextMesh detailsSpecialText = detailsSpecialTextT.GetComponent<TextMesh>();
        TextMesh detailsPromotedTitle = detailsPromotedTitleT.GetComponent<TextMesh>();
        TextMesh hp = hpT.GetComponent<TextMesh>();
        TextMesh dmg = dmgT.GetComponent<TextMesh>();

        // Any language other than English swaps in translated "special" and "level" labels;
        // Chinese also gets smaller type, tighter line spacing and shifted positions.
        if (DataManager.language != languages.en)
        {
            TextMesh detailsSpecialTitle = detailsSpecialTitleT.GetComponent<TextMesh>();
            // Only these lookups are null-checked; the other TextMesh components fetched above are
            // used without checks later.
            if (detailsSpecialTitle != null)
            {
                detailsSpecialTitle.text = TextManager.GetText("special");
            }
            if (detailsPromotedTitle != null)
            {
                detailsPromotedTitle.text = TextManager.GetText("level");
            }

            if (DataManager.language == languages.cn)
            {
                var detailsPromotedT = unlockWindow.Find("Details/Stats/Level");
                if (detailsPromotedT != null)
                {
                    var detailsPromoted = detailsPromotedT.GetComponent<TextMesh>();
                    // For Chinese, the level number takes the number font and its material, shifts
                    // 0.3 left and shrinks to size 0.1, only when all three objects are present.
                    if (detailsPromoted != null && PrefabManager.instance.fontNumber != null && PrefabManager.instance.helsinkiWhite != null)
                    {
                        detailsPromoted.font = PrefabManager.instance.fontNumber.font;
                        detailsPromoted.renderer.sharedMaterial = PrefabManager.instance.helsinkiWhite;
                        detailsPromoted.transform.position = new Vector3(detailsPromoted.transform.position.x - 0.3f, detailsPromoted.transform.position.y, detailsPromoted.transform.position.z);
                        detailsPromoted.characterSize = 0.1f;
                    }
                }

                title.characterSize = 0.18f;
                detailsTextTitle.characterSize = 0.13f;
                detailsText.characterSize = 0.13f;
                detailsText.lineSpacing = 0.8f;
                detailsTextT.transform.position = new Vector3(detailsTextT.transform.position.x, detailsTextT.transform.position.y + 0.04f, detailsTextT.transform.position.z);
                // detailsSpecialTitle exists only inside this language block; the colour call
                // below reaches the same object through its Transform instead.
                detailsSpecialTitle.characterSize = 0.13f;
                detailsSpecialTitle.lineSpacing = 0.8f;
                detailsSpecialTitleT.transform.position = new Vector3(detailsSpecialTitleT.transform.position.x, detailsSpecialTitleT.transform.position.y - 0.37f, detailsSpecialTitleT.transform.position.z);
                detailsSpecialText.characterSize = 0.13f;
                detailsSpecialText.lineSpacing = 0.8f;
                detailsSpecialTextT.transform.position = new Vector3(detailsSpecialTextT.transform.position.x, detailsSpecialTextT.transform.position.y + 0.09f, detailsSpecialTextT.transform.position.z);
                detailsPromotedTitle.characterSize = 0.135f;
                hp.characterSize = 0.12f;
                dmg.characterSize = 0.12f;
            }
        }

        // renderer.material gives each text its own material instance, so tinting one label does
        // not recolour others that share the font material.
        title.renderer.material.color = colorBrown;
        detailsTextTitle.renderer.material.color = colorYellow;
        detailsSpecialTitleT.renderer.material.color = colorYellow;
        detailsPromotedTitle.renderer.material.color = colorMilk;

        // The portrait is built into PortraitContainer from the same unlockKind and unlockType
        // that choose the texts below.
        CreateUpgradePortrait(DataManager.levelDataList[GameManager.level]["unlockKind"], DataManager.levelDataList[GameManager.level]["unlockType"], portraitT);

        // The raw offsets are compared, not the two results. With cameraVOffset 1.5 and H 0: 1 +
        // (0.98 − 7.5/9) ≈ 1.147; with cameraHOffset 1 and V 0: 1 + (0.98 − 5/6) ≈ 1.147. When
        // both are 0 the prefab scale is kept.
        if (cameraHOffset != 0f || cameraVOffset != 0f)
        {
            if (cameraVOffset > cameraHOffset)
            {
                unlockWindow.localScale = new Vector3(1f + (0.98f - 7.5f / (7.5f + cameraVOffset)), 1f + (0.98f - 7.5f / (7.5f + cameraVOffset)), 1f);
            }
            else
            {
                unlockWindow.localScale = new Vector3(1f + (0.98f - 5f / (5f + cameraHOffset)), 1f + (0.98f - 5f / (5f + cameraHOffset)), 1f);
            }
        }
        // Wrap widths follow the window's x scale. At scale 1.147, textLimit ≈ 8.14; the main text
        // wraps at limit − 2, the details at the limit and the special text at 7 + limit.
        float textLimit = 7.1f * unlockWindow.localScale.x;
        // Only kinds 0, 8 and 11 fill the texts; any other kind keeps the prefab's texts, with
        // only the colours and localisation above applied.
        switch (DataManager.levelDataList[GameManager.level]["unlockKind"])
        {
            case 0: //new animal
                title.text = TextManager.GetText("new animal");
                // The mesh name is built from the unlocked type's enum name with its first letter
                // uppercased. Only that head is moved to the UI layer; the other heads keep the
                // prefab's layer.
                unlockWindow.Find("HeadPortraits/UIHead" + GameManager.UppercaseFirst(((objectTypes)DataManager.levelDataList[GameManager.level]["unlockType"]).ToString()) + "Mesh").gameObject.layer = (int)layerTypes.UI;
                // The position of unlockType in unitList is used as the row in both
                // unitUpgradeDataList and unitDataList, so those lists must stay in the same order
                // as unitList.
                textTitle.text = DataManager.unitUpgradeDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["unlockTitle"];
                WrapText(text, DataManager.unitUpgradeDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["unlockText"], textLimit - 2f);
                detailsTextTitle.text = string.Empty + DataManager.unitUpgradeDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["title"];
                WrapText(detailsText, string.Empty + DataManager.unitUpgradeDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["text"], textLimit);
                WrapText(detailsSpecialText, string.Empty + DataManager.unitUpgradeDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["special"], 7f + textLimit);
                // An empty wrapped special text hides the special title and body; this depends on
                // WrapText having written detailsSpecialText.text.
                if (detailsSpecialText.text.Length < 1)
                {
                    detailsSpecialTitleT.gameObject.SetActive(false);
                    detailsSpecialText.gameObject.SetActive(false);
                }
                hp.text = string.Empty + DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["hp"];
                dmg.text = string.Empty + DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["dmg"];
                break;
            case 8: //skill
                unlockWindow.Find("HeadPortraits/UITooltipHeadMesh").gameObject.layer = (int)layerTypes.UI;
                title.text = TextManager.GetText("new skill");
                textTitle.text = DataManager.actionUpgradeDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["unlockTitle"];
                WrapText(text, DataManager.actionUpgradeDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["unlockText"], textLimit - 2f);
                detailsTextTitle.text = string.Empty + DataManager.actionUpgradeDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["title"];
                WrapText(detailsText, string.Empty + DataManager.actionUpgradeDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["text"], textLimit);
                // Skills index actionUpgradeDataList and actionDataList by their position in
                // actionList. A stat of 0 shows "-" in place of the number.
                if (DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["hp"] == 0)
                {
                    hp.text = "-";
                }
                else
                {
                    hp.text = string.Empty + DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["hp"];
                }
                if (DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["dmg"] == 0)
                {
                    dmg.text = "-";
                }
                else
                {
                    dmg.text = string.Empty + DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["dmg"];
                }
                // Skills never show the special section.
                detailsSpecialTitleT.gameObject.SetActive(false);
                detailsSpecialText.gameObject.SetActive(false);
                break;
            case 11: //special
                unlockWindow.Find("HeadPortraits/UITooltipHeadMesh").gameObject.layer = (int)layerTypes.UI;
                // Level 66 uses the "you win" title; every other special unlock says "new reward".
                if (GameManager.level == 66)
                {
                    title.text = TextManager.GetText("you win");
                }
                else
                {
                    title.text = TextManager.GetText("new reward");
                }
                textTitle.text = DataManager.specialUnlockUpgradeDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["unlockTitle"];
                WrapText(text, DataManager.specialUnlockUpgradeDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["unlockText"], textLimit - 2f);
                detailsTextTitle.text = string.Empty + DataManager.specialUnlockUpgradeDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["title"];
                WrapText(detailsText, string.Empty + DataManager.specialUnlockUpgradeDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["text"], textLimit);
                // Special unlocks hide the whole Stats block along with the special section, since
                // they have no hp or damage.
                unlockWindow.Find("Details/Stats").gameObject.SetActive(false);
                detailsSpecialTitleT.gameObject.SetActive(false);
                detailsSpecialText.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Shows only when state is true and the screen is on the hidden layer; in every other case it
    /// fades out and hides. Two calls with the default argument therefore toggle, which is how
    /// ToggleSmallWindow and ToggleWindowAnimation use it for both opening and closing.
    /// </summary>
    internal IEnumerator ToggleFadeScreen(bool state = true)
    {
        if (state && PrefabManager.instance.fadeScreen.gameObject.layer == (int)layerTypes.hidden)
        {
            // _Fade is set on the shared material, so every renderer using that material asset
            // fades too.
            PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
            PrefabManager.instance.fadeScreen.gameObject.layer = 23;
            // i runs 0 to 10, giving 11 frames and a final _Fade of 10 × 0.05 = 0.5, a
            // half-strength dim.
            for (float i = 0f; i <= 10f; i++)
            {
                PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", i * 0.05f);
                yield return 0;
            }
        }
        else
        {
            for (int i = 10; i >= 0; i--)
            {
                PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", i * 0.05f);
                yield return 0;
            }
            // Hiding goes back through the hidden layer with _Fade 0, the state the show branch
            // checks for.
            PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.hidden;
            PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
        }
    }

    /// <summary>
    /// Blocks buttons on entry but restores them only on the hide path, so after a show buttonLayer
    /// stays noButtons until the caller sets it.
    /// </summary>
    internal IEnumerator ToggleLoadingScreen()
    {
        buttonLayer = (int)layerTypes.noButtons;

        if (PrefabManager.instance.loadingScreen.gameObject.layer == (int)layerTypes.hidden)
        {
            PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
            PrefabManager.instance.loadingScreen.gameObject.layer = 23;
            // i runs 0 to 20, 21 frames, ending at _Fade 1.0, a full cover, unlike the fade
            // screen's 0.5.
            for (float i = 0f; i <= 20f; i++)
            {
                PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", i * 0.05f);
                yield return 0;
            }
        }
        else
        {
            for (int i = 20; i >= 0; i--)
            {
                PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", i * 0.05f);
                yield return 0;
            }
            PrefabManager.instance.loadingScreen.gameObject.layer = (int)layerTypes.hidden;
            // _Fade is left at 1 while hidden; the show branch resets it to 0 before ramping, so
            // this value is not seen.
            PrefabManager.instance.loadingScreen.renderer.sharedMaterial.SetFloat("_Fade", 1f);
            // Layer 26 is the value used here when a pop-up is open on the map menu; otherwise the
            // plain UI layer.
            if (GameManager.instance.gameScene == gameScenes.mapMenu && popUpShowing)
            {
                buttonLayer = 26;
            }
            else
            {
                buttonLayer = (int)layerTypes.UI;
            }
        }
        // Both paths end with a 0.1 s pause, which callers that yield on this coroutine also wait
        // for.
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// A y position of 10 or more means the window is closed, so the same call opens or closes it.
    /// </summary>
    internal IEnumerator ToggleSmallWindow(Transform window)
    {
        buttonLayer = (int)layerTypes.noButtons;
        if (window.position.y >= 10f)
        {
            if (GameManager.instance.gameScene == gameScenes.mainMenu)
            {
                // On the main menu the play button's hide clip finishes before the banner's
                // starts, plus 0.1 s after the banner.
                PrefabManager.instance.mainMenuPlayButton.animation.Stop();
                PrefabManager.instance.mainMenuBanner.animation.Stop();
                PrefabManager.instance.mainMenuPlayButton.animation.Play("PlayButtonHide");
                yield return new WaitForSeconds(PrefabManager.instance.mainMenuPlayButton.animation["PlayButtonHide"].clip.length);
                PrefabManager.instance.mainMenuBanner.animation.Play("BannerHide");
                yield return new WaitForSeconds(PrefabManager.instance.mainMenuBanner.animation["BannerHide"].clip.length + 0.1f);
            }
            else if (GameManager.instance.gameScene == gameScenes.mapMenu)
            {
                // Map dragging is given layer 30 while a small window is open and goes back to 27
                // when it closes.
                dragLayer = 30;
            }

            // Outside debug mode the save-slot window is skipped for Chinese or when slots 2 and 3
            // are both inactive: SetSaveSlot(1) starts at once and no back action is set.
            if (window == PrefabManager.instance.saveSlotWindow && !Loader.debugMode && (DataManager.language == languages.cn || (DataManager.instance.variablesforSaving.saveSlot2["active"][0] == 0 && DataManager.instance.variablesforSaving.saveSlot3["active"][0] == 0)))
            {
                StartCoroutine(SetSaveSlot(1));
            }
            else
            {
                // The fade screen toggles here, and again in the close branch below, so a show
                // followed by a hide dims and undims once.
                StartCoroutine(ToggleFadeScreen());
                window.animation.Play("SmallWindowShow");
                yield return new WaitForSeconds(window.animation["SmallWindowShow"].clip.length);
                buttonLayer = 26;
                // The back action reopens this coroutine on the same window, whose y is then below
                // 10, so it closes.
                backButtonProcedure = () =>
                {
                    StartCoroutine(ToggleSmallWindow(window));
                };
            }
        }
        else
        {
            // Clearing the back action first stops a second back press from starting another close
            // while this one runs.
            backButtonProcedure = null;
            StartCoroutine(ToggleFadeScreen());
            window.animation.Play("SmallWindowHide");
            yield return new WaitForSeconds(window.animation["SmallWindowHide"].clip.length);
            // Only the main menu with save slot 0 replays the banner; the play button starts at
            // 70% of the banner clip's length, overlapping its end.
            if (GameManager.instance.gameScene == gameScenes.mainMenu && DataManager.saveSlot == 0)
            {
                PrefabManager.instance.mainMenuPlayButton.animation.Stop();
                PrefabManager.instance.mainMenuBanner.animation.Stop();
                yield return new WaitForSeconds(0.1f);
                PrefabManager.instance.mainMenuBanner.animation.Play("BannerShow");
                yield return new WaitForSeconds(PrefabManager.instance.mainMenuBanner.animation["BannerShow"].clip.length * 0.7f);
                PrefabManager.instance.mainMenuPlayButton.animation.Play("PlayButtonShow");
                yield return new WaitForSeconds(PrefabManager.instance.mainMenuPlayButton.animation["PlayButtonShow"].clip.length);
            }
            else if (GameManager.instance.gameScene == gameScenes.mapMenu)
            {
                dragLayer = 27;
            }
            // Closing always ends with the plain UI layer, whatever scene it ran in.
            buttonLayer = (int)layerTypes.UI;
        }
    }

    /// <summary>
    /// A y of 0 means open: opening moves the window to y 0, closing to y 500. With fadeOut and
    /// fadeIn both true, the first ToggleLoadingScreen covers the screen and the second uncovers it
    /// after the swap. With only one of them, that single call toggles whatever state the loading
    /// screen is in.
    /// </summary>
    internal IEnumerator ToggleWindow(Transform window, bool fadeOut = true, bool fadeIn = true)
    {
        buttonLayer = (int)layerTypes.noButtons;
        // bLayer becomes 26 when opening and stays UI when closing; it is applied last, overriding
        // whatever the loading-screen hide set.
        int bLayer = (int)layerTypes.UI;

        if (fadeOut)
        {
            yield return StartCoroutine(ToggleLoadingScreen());
        }

        if (window.position.y != 0f)
        {
            bLayer = 26;
            window.position = new Vector3(window.position.x, 0f, window.position.z);
            if (GameManager.instance.gameScene == gameScenes.mapMenu)
            {
                PrefabManager.instance.mapMenu.gameObject.SetActive(false);
            }
            // The unlock window gets no back action, so the back button cannot dismiss it.
            if (window != unlockWindow)
            {
                backButtonProcedure = () =>
                {
                    StartCoroutine(ToggleWindow(window));
                };
            }
            // The upgrade, daily, shop and achievement pages are tracked on entry and again on
            // exit for the same window, so both lists must change together.
            if (window == PrefabManager.instance.upgradeWindow)
            {
                upgradeWindowOpen = true;
                ToggleUpgradeTabs((int)objectKinds.unit);
                TrackManager.Track(trackEventNames.pageEnter, (int)pageTypes.upgrade);
            }
            else if (window == PrefabManager.instance.dailyWindow)
            {
                dailyWindowOpen = true;
                DataManager.instance.DBCheck();
                foreach (var button in buttonList)
                {
                    if (button.Value.buttonType == buttonTypes.dailyItem)
                    {
                        button.Value.DailyStatusCheck();
                    }
                }
                TrackManager.Track(trackEventNames.pageEnter, (int)pageTypes.daily);
            }
            else if (window == PrefabManager.instance.sWindow)
            {
                // Shop and achievement windows replace the generic back action just set with their
                // own close handlers.
                backButtonProcedure = () =>
                {
                    ToggleSWindow(Scat.i, -1);
                };
                TrackManager.Track(trackEventNames.pageEnter, (int)pageTypes.shop);
            }
            else if (window == PrefabManager.instance.aWindow)
            {
                backButtonProcedure = () =>
                {
                    ToggleAWindow(aCategories.unClaimed);
                };
                TrackManager.Track(trackEventNames.pageEnter, (int)pageTypes.achievement);
            }
        }
        else
        {
            backButtonProcedure = null;
            window.position = new Vector3(window.position.x, 500f, window.position.z);
            if (GameManager.instance.gameScene == gameScenes.mapMenu)
            {
                // Closing any of these four windows on the map menu saves data first; upgrade
                // closing also refreshes the map button's notification when that button exists.
                if (window == PrefabManager.instance.upgradeWindow || window == PrefabManager.instance.sWindow || window == PrefabManager.instance.dailyWindow || window == PrefabManager.instance.aWindow)
                {
                    DataManager.instance.SaveData();
                    if (window == PrefabManager.instance.upgradeWindow)
                    {
                        upgradeWindowOpen = false;
                        if (PrefabManager.instance.mapUpgradeButton != null)
                        {
                            PrefabManager.instance.mapUpgradeButton.UpgradeNotification();
                        }
                        TrackManager.Track(trackEventNames.pageExit, (int)pageTypes.upgrade);
                    }
                    else if (window == PrefabManager.instance.dailyWindow)
                    {
                        dailyWindowOpen = false;
                        TrackManager.Track(trackEventNames.pageExit, (int)pageTypes.daily);
                    }
                    else if (window == PrefabManager.instance.sWindow)
                    {
                        TrackManager.Track(trackEventNames.pageExit, (int)pageTypes.shop);
                    }
                    else if (window == PrefabManager.instance.aWindow)
                    {
                        TrackManager.Track(trackEventNames.pageExit, (int)pageTypes.achievement);
                    }
                }
                PrefabManager.instance.mapMenu.gameObject.SetActive(true);
                // The map bars are re-shown when either has moved past ±(5 + cameraVOffset), as
                // when they are off screen.
                if (PrefabManager.instance.mapMenuBottomBar.position.y < -5f - cameraVOffset || PrefabManager.instance.mapMenuTopBar.position.y > 5f + cameraVOffset)
                {
                    MapMenuShow();
                }
            }
        }

        // Any open pop-up is hidden whether the window opened or closed.
        if (popUpShowing)
        {
            PopUpHide();
        }

        // The fade screen is hidden at once with _Fade 0 and no ramp, so a dim left by a small
        // window does not stay over the new view.
        if (PrefabManager.instance.fadeScreen.gameObject.layer != (int)layerTypes.hidden)
        {
            PrefabManager.instance.fadeScreen.renderer.sharedMaterial.SetFloat("_Fade", 0f);
            PrefabManager.instance.fadeScreen.gameObject.layer = (int)layerTypes.hidden;
        }

        if (fadeIn)
        {
            yield return StartCoroutine(ToggleLoadingScreen());
        }

        // Buttons come back only after both loading-screen fades have finished.
        buttonLayer = bLayer;
    }

    /// <summary>
    /// At y 10 or above the window is closed and slides down to borderTop − scale.y/2, which puts
    /// its centre half its y scale below borderTop (borderTop 5, scale.y 6 gives 2); otherwise it
    /// slides back up to 10.
    /// </summary>
    internal IEnumerator ToggleWindowAnimation(Transform window)
    {
        buttonLayer = (int)layerTypes.noButtons;
        int bLayer = (int)layerTypes.UI;

        float startY = 10f;
        float targetY = borderTop - (window.localScale.y * 0.5f);

        if (window.position.y >= startY)
        {
            bLayer = 26;
        }
        else
        {
            targetY = startY;
        }

        StartCoroutine(ToggleFadeScreen());
        // Mathf.MoveTowards never passes its target, so the loop ends on an exact match at
        // windowSpeed units per second. A windowSpeed of 0 never reaches the target.
        while (window.position.y != targetY)
        {
            window.position = new Vector3(window.position.x, Mathf.MoveTowards(window.position.y, targetY, windowSpeed * Time.deltaTime), window.position.z);
            yield return 0;
        }

        buttonLayer = bLayer;
    }
}
