/*
 * Drives the main menu. It keeps the settings toggles and graphics quality in step with
 * PlayerPrefs, shows a rewarded video behind a cooldown stored as a binary DateTime, and runs a
 * coin-priced crate that grants skins. Owned skins are kept in the PlayerPrefsX string array
 * "inv". SaveSkin appends crate drops to that array or pays coins for duplicates, and RefreshSkins
 * then rebuilds the three scroll lists from it and from the SkinContainer loaded from "skins".
 * Start seeds the active frame, wheel and bracers keys with defaults before the first
 * RefreshSkins, and SaveDefSkin later overwrites them from the scroll snaps' selections.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private Dropdown _frameDropdown;

    [SerializeField]
    private Dropdown _wheelDropdown;

    [SerializeField]
    private Dropdown _bracersDropdown;

    [SerializeField]
    private GameObject _wheelsList;

    [SerializeField]
    private GameObject _framesList;

    [SerializeField]
    private GameObject _bracersList;

    /// <summary>
    /// Template cloned once for each matching inventory entry in RefreshSkins. It must carry an
    /// Image, which gets the quality tint, and a Toggle whose target graphic has an Image, which
    /// gets the skin icon.
    /// </summary>
    [SerializeField]
    private GameObject _skinListPrefab;

    [SerializeField]
    private Text lowGraphicsButton;

    [SerializeField]
    private Text medGraphicsButton;

    [SerializeField]
    private Text highGraphicsButton;

    [SerializeField]
    private Text CoinCountLabel;

    /// <summary>
    /// Every button in this array is enabled or disabled together by CheckCaseStatus, according to
    /// whether the coin balance reaches CasePrice.
    /// </summary>
    [SerializeField]
    private GameObject[] OpenCrateButton;
    [SerializeField]
    private GameObject OpenCrateWindow;
    [SerializeField]
    private GameObject OpenCrateName;
    [SerializeField]
    private GameObject OpenCrateIcon;
    [SerializeField]
    private GameObject DupeIcon;
    /// <summary>
    /// Tinted with the dropped skin's quality colour for a new skin, or set to opaque white for a
    /// duplicate.
    /// </summary>
    [SerializeField]
    private RawImage _CrateFade;

    [SerializeField]
    private GameObject _notificationPanel;

    [SerializeField]
    private Image _notificationImage;

    [SerializeField]
    private Text _notificationText;

    /// <summary>
    /// Deducted from "CoinCount" on each OpenCrate, compared against the balance in
    /// CheckCaseStatus, and used as the base of the duplicate refund in SaveSkin.
    /// </summary>
    public int CasePrice;

    /// <summary>
    /// Set to true by RefreshSkins while it reorders the lists and reinitialises the scroll snaps,
    /// and back to false once that is done.
    /// </summary>
    private bool _BlockSavingDef;


    [SerializeField]
    private AudioClip crateSoundBlue;

    [SerializeField]
    private AudioClip crateSoundPurple;

    [SerializeField]
    private AudioClip crateSoundRed;


    //-----------SETTINGS MENU-----------///

    [SerializeField]
    [Header("Settings Menu")]
    private GameObject MusicToggle;

    [SerializeField]
    private GameObject ShadersToggle;

    //----------------------------------///
    //------------REWARD STUFF----------///
    [Header("Reward Stuff")]
    [SerializeField]
    private GameObject RewardedButton;
    [SerializeField]
    private GameObject RewardedIcon;

    /// <summary>
    /// Filled with the current time by CheckReward only when a stored ad timestamp exists.
    /// </summary>
    DateTime currentDate;

    DateTime oldDate;

    /// <summary>
    /// Scratch list that SaveSkin clears and refills with the whole inventory plus the new skin
    /// before writing it back as a string array.
    /// </summary>
    private ArrayList _skins = new ArrayList();

    void Start()
    {
        // Options and the reward button are set up before the skins. The defaults below must be
        // written before RefreshSkins, because that method looks for the active names in order to
        // move those items to the front.
        CheckGameOptions();
        CheckReward();
        if (PlayerPrefs.GetString("skin.frame.active") == string.Empty)
        {
            //Если новый игрок, или же такого не имеется, назначаем стандартный внешний вид
            PlayerPrefs.SetString("skin.frame.active", "bike.frame.default");
        }
        if (PlayerPrefs.GetString("skin.wheel.active") == string.Empty)
        {
            PlayerPrefs.SetString("skin.wheel.active", "bike.wheel.default");
        }
        if (PlayerPrefs.GetString("skin.bracers.active") == string.Empty)
        {
            PlayerPrefs.SetString("skin.bracers.active", "char.bracers.default");
        }
        RefreshSkins();


    }

    /// <summary>
    /// The rewarded button and icon are only ever shown here, never hidden. They stay in whatever
    /// state the scene or ShowRewardedAd left them unless the cooldown has passed and an ad is
    /// ready.
    /// </summary>
    public void CheckReward()
    {
        if (PlayerPrefs.HasKey("rString") == true)
        {
            currentDate = System.DateTime.Now;
            // "rString" holds the DateTime.ToBinary value written by ShowRewardedAd, stored as a
            // decimal string. Convert.ToInt64 turns it back into the long that FromBinary expects.
            long temp = Convert.ToInt64(PlayerPrefs.GetString("rString"));
            DateTime oldDate = DateTime.FromBinary(temp);
            // The cooldown is 59 minutes. For example, an ad watched at 10:00 makes the button
            // available again from 10:59 onward, provided the placement reports ready at that
            // moment.
            if (currentDate.Subtract(oldDate).TotalMinutes >= 59)
            {
                if (Advertisement.IsReady("rewardedVideo"))
                {
                    RewardedButton.SetActive(true);
                    RewardedIcon.SetActive(true);
                }
            }
            else
            {
                return;
            }
        }
        else
        {
            // With no stored timestamp, as on first launch, only ad readiness decides whether the
            // button appears.
            if (Advertisement.IsReady("rewardedVideo"))
            {
                RewardedButton.SetActive(true);
                RewardedIcon.SetActive(true);
            }
        }
    }


    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a new player sees both toggles off. A
    /// stored value other than 0 or 1 leaves the toggle as the scene set it.
    /// </summary>
    public void CheckGameOptions()
    {
        if (PlayerPrefs.GetInt("DisableMusic") == 0)
        {
            MusicToggle.GetComponent<Toggle>().isOn = false;
        }
        else if (PlayerPrefs.GetInt("DisableMusic") == 1)
        {
            MusicToggle.GetComponent<Toggle>().isOn = true;
        }
        if (PlayerPrefs.GetInt("LowShaders") == 0)
        {
            ShadersToggle.GetComponent<Toggle>().isOn = false;
        }
        else if (PlayerPrefs.GetInt("LowShaders") == 1)
        {
            ShadersToggle.GetComponent<Toggle>().isOn = true;
        }
    }

    /// <summary>
    /// Writes the inverse mapping of CheckGameOptions: off is stored as 0 and on as 1, so the two
    /// methods round-trip the toggle states.
    /// </summary>
    public void ChangeSettings()
    {
        bool isOn = MusicToggle.GetComponent<Toggle>().isOn;
        if (isOn == false)
        {
            PlayerPrefs.SetInt("DisableMusic", 0);
        }
        else if (isOn == true)
        {
            PlayerPrefs.SetInt("DisableMusic", 1);
        }
        isOn = ShadersToggle.GetComponent<Toggle>().isOn;
        if (isOn == false)
        {
            PlayerPrefs.SetInt("LowShaders", 0);
        }
        else if (isOn == true)
        {
            PlayerPrefs.SetInt("LowShaders", 1);
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// The level name is passed straight to Application.LoadLevel, so it must match a scene
    /// included in the build.
    /// </summary>
    public void PlayLevel(string levelName)
    {
        switch (levelName)
        {
            case "test":
                // Time.timeScale is global, so for "test" the zero scale carries into the loaded
                // scene until something there sets it again.
                Time.timeScale = 0;
                break;

            default:
                break;
        }
        Application.LoadLevel(levelName);
    }

    /// <summary>
    /// Only "Low", "Medium" and "High" change the quality level. In each case the stored
    /// "GraphicsValue" is one more than the level index set: 0 stores 1, 3 stores 4 and 5 stores 6.
    /// </summary>
    public void SetGraphics(string Quality)
    {
        switch (Quality)
        {
            case "Low":
                QualitySettings.SetQualityLevel(0, true);
                PlayerPrefs.SetInt("GraphicsValue", 1);
                break;
            case "Medium":
                QualitySettings.SetQualityLevel(3, true);
                PlayerPrefs.SetInt("GraphicsValue", 4);
                break;
            case "High":
                QualitySettings.SetQualityLevel(5, true);
                PlayerPrefs.SetInt("GraphicsValue", 6);
                break;
            default:
                break;
        }
        // Labels are chosen from the level actually in effect, not from the argument. An unknown
        // string therefore still relabels the buttons to the current level, and a level other than
        // 0, 3 or 5 leaves all three labels unchanged.
        switch (QualitySettings.GetQualityLevel())
        {
            case 0:
                lowGraphicsButton.text = ">>LOW GRAPHICS<<";
                medGraphicsButton.text = "MEDIUM GRAPHICS";
                highGraphicsButton.text = "HIGH GRAPHICS";
                break;
            case 3:
                lowGraphicsButton.text = "LOW GRAPHICS";
                medGraphicsButton.text = ">>MEDIUM GRAPHICS<<";
                highGraphicsButton.text = "HIGH GRAPHICS";
                break;
            case 5:
                lowGraphicsButton.text = "LOW GRAPHICS";
                medGraphicsButton.text = "MEDIUM GRAPHICS";
                highGraphicsButton.text = ">>HIGH GRAPHICS<<";
                break;
            default:
                break;
        }
    }

    public void RefreshSkins()
    {

        //Удаляем уже имеющиеся скины (для того, чтобы не было копий)
        //Для каждой детали есть свой список. Такой же, что и в DressUp

        #region Stylish Removal
        // Each list is walked over a copy of its children, since removing one shifts those after it.
        foreach (Transform child in _wheelsList.transform.Cast<Transform>().ToArray())
        {
            // The default item stays in the scene permanently and is never cloned from the
            // inventory, so it survives every refresh.
            if (child.name != "bike.wheel.default")
            {
                // Destroy would wait for the end of the frame and leave the old items under the list
                // when the scroll snaps are initialised below, so they go at once.
                DestroyImmediate(child.gameObject);
            }
        }

        foreach (Transform child in _framesList.transform.Cast<Transform>().ToArray())
        {
            if (child.name != "bike.frame.default")
            {
                DestroyImmediate(child.gameObject);
            }
        }

        foreach (Transform child in _bracersList.transform.Cast<Transform>().ToArray())
        {
            if (child.name != "char.bracers.default")
            {
                DestroyImmediate(child.gameObject);
            }
        }
        #endregion

        //Загружаем все изображения из данного списка (с изображением, а также его информацией)

        SkinContainer _container = SkinContainer.Load("skins");

        // Each skin definition is compared with every inventory entry. A name that appears twice
        // in "inv" yields two list items, and a type other than frame, wheel or bracers yields
        // none.
        foreach (Skin skin in _container.skins)
        {
            // The inventory array is read from PlayerPrefsX again for every skin in the container.
            foreach (var curr in PlayerPrefsX.GetStringArray("inv"))
            {
                if (curr == skin._name)
                {
                    // Icons are looked up by skin name under Resources/icon/skins. A missing
                    // sprite leaves the item's icon null.
                    Sprite _texture = Resources.Load<Sprite>("icon/skins/" + skin._name);

                    GameObject _skinItem;
                    Color _qualityColor = new Color();

                    switch (skin.Type)
                    {
                        case "frame":

                            _skinItem = Instantiate(_skinListPrefab, _framesList.gameObject.transform, false);

                            // The quality string is a hex colour without the leading '#'. If
                            // parsing fails, the prefab keeps its own background colour.
                            if (ColorUtility.TryParseHtmlString("#" + skin.quality, out _qualityColor))
                            {
                                // The quality colour's alpha is replaced with 110/255, about 0.43,
                                // so the tint is semi-transparent whatever alpha the hex string
                                // specified.
                                _qualityColor.a = 110.0f / 255.0f;
                                _skinItem.GetComponent<Image>().color = _qualityColor;
                            }

                            _skinItem.GetComponent<Toggle>().targetGraphic.GetComponent<Image>().sprite = _texture;

                            // The item is renamed to the skin name. The active-skin ordering
                            // below, and the scroll snap's selected item read by SaveDefSkin,
                            // match on this name.
                            _skinItem.name = skin._name;
                            break;

                        case "wheel":

                            _skinItem = Instantiate(_skinListPrefab, _wheelsList.gameObject.transform, false);

                            if (ColorUtility.TryParseHtmlString("#" + skin.quality, out _qualityColor))
                            {
                                _qualityColor.a = 110.0f / 255.0f;
                                _skinItem.GetComponent<Image>().color = _qualityColor;
                            }
                            _skinItem.GetComponent<Toggle>().targetGraphic.GetComponent<Image>().sprite = _texture;

                            _skinItem.name = skin._name;
                            break;

                        case "bracers":

                            _skinItem = Instantiate(_skinListPrefab, _bracersList.gameObject.transform, false);

                            if (ColorUtility.TryParseHtmlString("#" + skin.quality, out _qualityColor))
                            {
                                _qualityColor.a = 110.0f / 255.0f;
                                _skinItem.GetComponent<Image>().color = _qualityColor;
                            }
                            _skinItem.GetComponent<Toggle>().targetGraphic.GetComponent<Image>().sprite = _texture;

                            _skinItem.name = skin._name;
                            break;
                    }
                }
            }
        }

        // Moving a child to first sibling puts the active skin at the start of its list, so the
        // scroll snap starts on it when initialised.
        _BlockSavingDef = true;

        foreach (Transform child in _bracersList.transform)
        {
            if (PlayerPrefs.GetString("skin.bracers.active") == child.gameObject.name)
            {
                child.SetAsFirstSibling();
            }
        }
        foreach (Transform child in _wheelsList.transform)
        {
            if (PlayerPrefs.GetString("skin.wheel.active") == child.gameObject.name)
            {
                child.SetAsFirstSibling();
            }
        }
        foreach (Transform child in _framesList.transform)
        {
            if (PlayerPrefs.GetString("skin.frame.active") == child.gameObject.name)
            {
                child.SetAsFirstSibling();
            }
        }

        // Each HorizontalScrollSnap sits on the parent of its list. Init runs only after all items
        // are destroyed, created and reordered, so it sees the final child set.
        _wheelsList.transform.parent.GetComponent<HorizontalScrollSnap>().Init();
        _framesList.transform.parent.GetComponent<HorizontalScrollSnap>().Init();
        _bracersList.transform.parent.GetComponent<HorizontalScrollSnap>().Init();

        _BlockSavingDef = false;
    }


    //Сохраняем выбранный скин, после чего сразу же вызывается его отображение.
    //Тоже самое, что и в DressUp, но переделано как событие для кнопки

    public void SaveDefSkin()
    {
        if (_BlockSavingDef != true || _BlockSavingDef == true)
        {
            // For every skin definition whose name equals the selected item of any of the three
            // scroll snaps, the key matching its type is written. One call can therefore update
            // all three active parts.
            SkinContainer _container = SkinContainer.Load("skins");
            foreach (Skin skin in _container.skins)
            {
                if (skin._name == _framesList.transform.parent.GetComponent<ScrollSnap>()._selectedItem ||
                    skin._name == _wheelsList.transform.parent.GetComponent<ScrollSnap>()._selectedItem ||
                    skin._name == _bracersList.transform.parent.GetComponent<ScrollSnap>()._selectedItem)
                {
                    switch (skin.Type)
                    {
                        case "frame":
                            PlayerPrefs.SetString("skin.frame.active", skin._name);
                            break;
                        case "wheel":
                            PlayerPrefs.SetString("skin.wheel.active", skin._name);
                            break;
                        case "bracers":
                            PlayerPrefs.SetString("skin.bracers.active", skin._name);
                            break;
                    }
                }
            }
        }
    }

    //Функции для наград и выплат за какие-либо действия

    //Смотрим рекламу

    public void ShowRewardedAd()
    {
        // Nothing happens if the placement is not ready. The button stays in whatever state it was
        // in.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            RewardedButton.SetActive(false);
            RewardedIcon.SetActive(false);
            // The cooldown timestamp is written before the ad is shown, so CheckReward starts the
            // 59-minute wait from this moment whether the ad later finishes, is skipped or fails.
            PlayerPrefs.SetString("rString", DateTime.Now.ToBinary().ToString());
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    //Выбираем случайно выдачу определённой награды за просмотренную рекламу

    private void HandleShowResult(ShowResult result)
    {
        // The notification panel opens for every result. Only Finished changes the coin balance.
        _notificationPanel.SetActive(true);
        switch (result)
        {
            case ShowResult.Finished:
                _notificationImage.sprite = Resources.Load<Sprite>("icon/icon_coin");
                // Random.Range with ints excludes the upper bound, giving 0 to 19. Values 0 to 9
                // (10 of 20, 50%) pay 30 coins, 10 to 16 (7 of 20, 35%) pay 55, and 17 to 19 (3 of
                // 20, 15%) pay 100.
                int rand = UnityEngine.Random.Range(0, 20);
                if (rand <= 9)
                {
                    PlayerPrefs.SetInt("CoinCount", PlayerPrefs.GetInt("CoinCount") + 30);
                    _notificationText.text = "you have received\n30 coins";
                }
                if (rand >= 10 && rand <= 16)
                {
                    PlayerPrefs.SetInt("CoinCount", PlayerPrefs.GetInt("CoinCount") + 55);
                    _notificationText.text = "you have received\n55 coins";
                }
                if (rand >= 17)
                {
                    PlayerPrefs.SetInt("CoinCount", PlayerPrefs.GetInt("CoinCount") + 100);
                    _notificationText.text = "you have received\n100 coins";
                }

                // Refreshes the coin label and crate buttons so the new balance can unlock crates
                // right away.
                CheckCaseStatus();
                break;
            case ShowResult.Skipped:
                _notificationImage.sprite = Resources.Load<Sprite>("icon/Question");
                _notificationText.text = "The ad was skipped\nyou have received\n0 coins";
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                _notificationImage.sprite = Resources.Load<Sprite>("icon/Question");
                _notificationText.text = "FAILED";
                break;
        }
    }

    public void CheckCaseStatus()
    {
        // The balance is read from PlayerPrefs here, so the label reflects the stored value and
        // not any cached count.
        CoinCountLabel.text = "YOU HAVE\n" + "<color=#FFD965FF>" + PlayerPrefs.GetInt("CoinCount") + " coins</color>";
        foreach (GameObject crateButton in OpenCrateButton)
        {
            // A balance exactly equal to CasePrice enables the buttons. Only a smaller balance
            // disables them.
            if (PlayerPrefs.GetInt("CoinCount") < CasePrice)
            {
                crateButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                crateButton.GetComponent<Button>().interactable = true;
            }
        }
    }

    public void OpenCrate(int crateNumber)
    {
        // The price is deducted before any draw and with no balance check in this method. Enabling
        // the crate buttons only when the balance reaches CasePrice is left to CheckCaseStatus.
        PlayerPrefs.SetInt("CoinCount", PlayerPrefs.GetInt("CoinCount") - CasePrice);

        {
            // Only crate number 1 draws a skin. Any other number still deducts the price above and
            // grants nothing.
            if (crateNumber == 1)
            {
                // Range(0, 100) gives 0 to 99. Values 0 to 60 (61%) select the first tier, 61 to
                // 85 (25%) the second, and 86 to 99 (14%) the third.
                int randRarity = UnityEngine.Random.Range(0, 100);
                if (randRarity <= 60)
                {
                    // Range(1, 7) gives 1 to 6, one value for each of the six names in this tier,
                    // each equally likely.
                    int randomSkin = UnityEngine.Random.Range(1, 7);
                    switch (randomSkin)
                    {
                        case 1:
                            SaveSkin("bike.frame.blue");
                            break;
                        case 2:
                            SaveSkin("bike.wheel.cross");
                            break;
                        case 3:
                            SaveSkin("char.bracers.black");
                            break;
                        case 4:
                            SaveSkin("bike.frame.green");
                            break;
                        case 5:
                            SaveSkin("bike.wheel.alloy");
                            break;
                        case 6:
                            SaveSkin("bike.wheel.shuriken");
                            break;
                    }
                }

                if (randRarity > 60 && randRarity <= 85)
                {
                    int randomSkin = UnityEngine.Random.Range(1, 7);
                    switch (randomSkin)
                    {
                        case 1:
                            SaveSkin("bike.frame.blackgreen");
                            break;
                        case 2:
                            SaveSkin("bike.wheel.holes");
                            break;
                        case 3:
                            SaveSkin("char.bracers.blackwhite");
                            break;
                        case 4:
                            SaveSkin("bike.frame.pink");
                            break;
                        case 5:
                            SaveSkin("bike.wheel.clock");
                            break;
                        case 6:
                            SaveSkin("bike.wheel.hypno");
                            break;
                    }
                }

                if (randRarity > 85)
                {
                    // This tier lists five names, so the exclusive upper bound is 6, which gives 1
                    // to 5.
                    int randomSkin = UnityEngine.Random.Range(1, 6);
                    switch (randomSkin)
                    {
                        case 1:
                            SaveSkin("bike.frame.silverorange");
                            break;
                        case 2:
                            SaveSkin("bike.wheel.withoutspokes");
                            break;
                        case 3:
                            SaveSkin("char.bracers.handcuff");
                            break;
                        case 4:
                            SaveSkin("bike.frame.fade");
                            break;
                        case 5:
                            SaveSkin("bike.wheel.inghyangh");
                            break;
                    }
                }
                Debug.Log(randRarity);
            }
        }
    }

    public void OpenWebPage(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Called with one skin name per crate draw. It fills the crate window, either appends the skin
    /// to "inv" or pays out a duplicate refund, and then rebuilds the lists and coin display.
    /// </summary>
    public void SaveSkin(string sname)
    {
        Debug.Log("<color=#FFD965FF>SAVE SKIN:</color> " + sname);
        //Сохраняем в любом случае, даже, если новый прибудет или же дубликат
        _skins.Clear();
        bool alreadyOwned = false;
        //Проявляем окно выпавшего скина
        OpenCrateWindow.SetActive(true);
        //Загружаем все имеющиеся скины (модели и изображения)
        SkinContainer _container = SkinContainer.Load("skins");

        bool checkDuplicate = false;
        int bonus = 0;
        // The duplicate icon is hidden up front and shown again only by the duplicate branch at
        // the end.
        DupeIcon.SetActive(false);

        // These defaults are shown in the duplicate message if the inventory holds the name but no
        // container entry matches it.
        Sprite dupeSprite = Resources.Load<Sprite>("icon/icon_coin");
        string name = string.Empty;

        if (checkDuplicate == false)
        {
            //Перебираем все сохранённые скины у пользователя (проверяем по списку)
            //Если название совпадает, выдаём коины за дубликат
            foreach (var curr in PlayerPrefsX.GetStringArray("inv"))
            {
                // An exact string match against the inventory marks the drop as a duplicate. The
                // matching container entry then supplies the icon, the coloured name and the
                // refund.
                if (curr == sname)
                {
                    Debug.Log("ALREADY HAVE. " + sname);
                    // alreadyOwned set to true marks a duplicate. The save branch below only runs
                    // while it is still false.
                    alreadyOwned = true;
                    foreach (var skin in _container.skins)
                    {
                        if (skin._name == sname)
                        {
                            dupeSprite = Resources.Load<Sprite>("icon/skins/" + skin._name);
                            name = "<color=#" + skin.quality + ">" + skin.fullname + "</color>";
                            switch (skin.quality)
                            {
                                // The refund depends on quality. With a CasePrice of 50, the three
                                // cases pay 20, 40 and 150 coins. Any other quality leaves the
                                // bonus at 0 and plays no sound.
                                case "fff6c1":
                                    bonus = CasePrice - 30;
                                    GetComponent<AudioSource>().PlayOneShot(crateSoundBlue);
                                    break;
                                case "ab49ff":
                                    GetComponent<AudioSource>().PlayOneShot(crateSoundPurple);
                                    bonus = CasePrice - 10;
                                    break;
                                case "ff4f2c":
                                    GetComponent<AudioSource>().PlayOneShot(crateSoundRed);
                                    bonus = CasePrice + 100;
                                    break;
                            }
                            checkDuplicate = true;
                        }
                    }
                }
            }
        }

        // If sname matches no container entry, nothing is saved and nothing is played, but the
        // crate window opened above stays visible.
        if (alreadyOwned == false)
        {
            //Перебираем сохранённые скины в общем списке, после чего записываем их в порядке сортировки в списки у пользователя
            //Далее проигрываем звук и меняем цвет плашки в окне "открыть кейс"
            foreach (var skin in _container.skins)
            {
                if (skin._name == sname)
                {
                    switch (skin.quality)
                    {
                        case "fff6c1":
                            GetComponent<AudioSource>().PlayOneShot(crateSoundBlue);
                            break;
                        case "ab49ff":
                            GetComponent<AudioSource>().PlayOneShot(crateSoundPurple);
                            break;
                        case "ff4f2c":
                            GetComponent<AudioSource>().PlayOneShot(crateSoundRed);
                            break;
                    }
                    Color _color = new Color();
                    if (ColorUtility.TryParseHtmlString("#" + skin.quality, out _color))
                    {
                        _CrateFade.color = _color;
                    }
                    OpenCrateName.GetComponent<Text>().text = "<color=#" + skin.quality + ">" + skin.fullname + "</color>";
                    Sprite _texture = Resources.Load<Sprite>("icon/skins/" + skin._name);
                    OpenCrateIcon.GetComponent<Image>().sprite = _texture;
                    // The inventory is copied in its stored order, and the new name is added at
                    // the end. The full array is then written back in one call.
                    foreach (var curr in PlayerPrefsX.GetStringArray("inv"))
                    {
                        _skins.Add(curr);
                    }

                    _skins.Add(sname);
                    var strings = _skins.ToArray(typeof(string)) as string[];
                    PlayerPrefsX.SetStringArray("inv", strings);

                    Sprite _dropdown = Resources.Load<Sprite>("icon/skins/" + skin._name);
                    switch (skin.Type)
                    {
                        case "frame":
                            // Options added to a dropdown do not refresh its displayed caption.
                            // They appear the next time the list is opened.
                            _frameDropdown.options.Add(new Dropdown.OptionData() { image = _dropdown, text = "<color=#" + skin.quality + ">" + skin.fullname + "</color>" });
                            break;
                        case "wheel":
                            _wheelDropdown.options.Add(new Dropdown.OptionData() { image = _dropdown, text = "<color=#" + skin.quality + ">" + skin.fullname + "</color>" });
                            break;
                        case "bracers":
                            _bracersDropdown.options.Add(new Dropdown.OptionData() { image = _dropdown, text = "<color=#" + skin.quality + ">" + skin.fullname + "</color>" });
                            break;
                    }
                }
            }
        }
        else if (alreadyOwned == true)
        {
            Color _color = new Color();
            if (ColorUtility.TryParseHtmlString("#FFFFFFFF", out _color))
            {
                _CrateFade.color = _color;
            }
            // The coloured name built in the duplicate scan is shown together with the bonus, and
            // the same bonus is added to "CoinCount" in the next step.
            OpenCrateName.GetComponent<Text>().text = "duplicate! You received <color=#FFD965FF>" + bonus + "</color> COINS FOR\n" + name;
            PlayerPrefs.SetInt("CoinCount", PlayerPrefs.GetInt("CoinCount") + bonus);

            Sprite _coin = Resources.Load<Sprite>("icon/icon_coin");
            OpenCrateIcon.GetComponent<Image>().sprite = _coin;
            DupeIcon.SetActive(true);
            // The duplicate icon shows the skin's own sprite, while the main crate icon switches
            // to the coin.
            DupeIcon.GetComponent<Image>().sprite = dupeSprite;
        }
        // RefreshSkins rebuilds the lists from the updated inventory, so a new skin appears in its
        // scroll list. CheckCaseStatus then shows the balance after the price deduction and any
        // refund.
        RefreshSkins();
        //Просто обновление скинов
        CheckCaseStatus();

    }
}
