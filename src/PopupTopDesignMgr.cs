/*
 * Fills a mission popup with the mission's name, brief, room type, location and type colour, then
 * asks the server for that mission's design ranking. Init must run first, because it stores the
 * mission that RequestTopWorks reads and wires both buttons to close the popup. The server reply
 * arrives in ReceiveDispose, which sorts the designs. It then reuses existing child cells under
 * WorksRt by index, instantiates extra ones from WorksPrefab and destroys any left over, so each
 * reply fully replaces the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class PopupTopDesignMgr : MonoBehaviour
{
    [SerializeField]
    private Text Name = null;
    [SerializeField]
    private Image TypeImage = null;
    [SerializeField]
    private Text TypeText = null;
    [SerializeField]
    private Text RoomType = null;
    [SerializeField]
    private Text Site = null;
    [SerializeField]
    private Text Info = null;
    [SerializeField]
    private Image Line = null;
    [SerializeField]
    private Text TopText = null;
    [SerializeField]
    private RectTransform WorksRt = null;
    [SerializeField]
    private Button CloseBtn = null;
    [SerializeField]
    private Button BackBtn = null;
    [SerializeField]
    private GameObject WorksPrefab = null;

    private MissionMeta MyMission;

    public void Init(MissionMeta Mission)
    {
        MyMission = Mission;

        Name.text = MissionContentMeta.Get(MyMission.MissionNameId).TextContent;
        Info.text = MissionContentMeta.Get(MyMission.MissionBriefId).TextContent;
        RoomType.text = TextContentMeta.GetText(MyMission.SceneTypeId);
        Site.text = TextContentMeta.GetText(MyMission.MissionLocationId);
        MissionType _Type;
        // Only the three known ids map to an enum value. Any other id falls back to MISSION_NONE
        // for the colour and is logged, while the label below is still looked up by the raw id.
        switch (MyMission.MissionTypeId)
        {
            case (int)MissionType.MISSION_DAILY:
                _Type = MissionType.MISSION_DAILY;
                break;
            case (int)MissionType.MISSION_SERIES:
                _Type = MissionType.MISSION_SERIES;
                break;
            case (int)MissionType.MISSION_NORMAL:
                _Type = MissionType.MISSION_NORMAL;
                break;
            default:
                _Type = MissionType.MISSION_NONE;
                Debug.Log("MissionTypeId Error!!!");
                break;
        }
        TypeInit(MissionTool.GetColor(_Type), TextContentMeta.GetText(MissionTypeMeta.Get(Mission.MissionTypeId).TargetNameId).ToUpper());
        RequestTopWorks();

        // Clearing first keeps repeated Init calls from stacking extra HidePopup handlers.
        CloseBtn.onClick.RemoveAllListeners();
        BackBtn.onClick.RemoveAllListeners();
        CloseBtn.onClick.AddListener(HidePopup);
        BackBtn.onClick.AddListener(HidePopup);
    }

    private void TypeInit(Color TypeColor, string TypeName)
    {
        TypeImage.color = TypeColor;
        TypeText.text = TypeName;
        Line.color = TypeColor;
        TopText.color = TypeColor;
    }

    /// <summary>
    /// 请求方案排行榜
    /// </summary>
    private void RequestTopWorks()
    {
        GameInfoReceive _ReceiveData = new GameInfoReceive
        {
            type = 5,
            valueId = 0,
            ids = new long[] { MyMission.MissionId }
        };
        string _RequestStr = JsonUtility.ToJson(_ReceiveData);
        // The reply is handled later in ReceiveDispose, not on return from this call.
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", _RequestStr, ReceiveDispose);
    }

    /// <summary>
    /// 数据处理
    /// </summary>
    /// <param name="ReceivetData"></param>
    private void ReceiveDispose(BackBean ReceivetData)
    {
        // When the request fails, the current cells are left as they were.
        if (!NetworkClient.Instance.IsRequestSucceed(ReceivetData))
        {
            return;
        }
        GameInfoBack _BackData = JsonUtility.FromJson<GameInfoBack>(ReceivetData.backStr);
        // A missing array becomes an empty list, so an empty reply removes every cell.
        List<PlayerBean> AllPlayerInfo = _BackData.players == null ? new List<PlayerBean>() : new List<PlayerBean>(_BackData.players);
        List<DesignBean> TopWorksList = _BackData.designs == null ? new List<DesignBean>() : new List<DesignBean>(_BackData.designs);

        // Negated keys give descending order, by stars first and then by worth. For (5 stars, 10),
        // (5, 30) and (4, 99), the result is (5, 30), (5, 10), (4, 99).
        TopWorksList = TopWorksList.OrderBy(Current => -Current.star).ThenBy(Current => -Current.worth).ToList();

        long _ItemCount = WorksRt.childCount;
        int i = 0;
        for (i = 0; i < TopWorksList.Count; i++)
        {
            GameObject _Go;
            if (i < _ItemCount)
            {
                _Go = WorksRt.GetChild(i).gameObject;
            }
            else
            {
                _Go = Instantiate(WorksPrefab, WorksRt);
            }
            // The player is matched by userId; when none matches, the cell receives null.
            _Go.GetComponent<PopupTopDesignWorksCell>().Init(TopWorksList[i], AllPlayerInfo.Find(Item => Item.userId == TopWorksList[i].userId));
        }
        // Children from index i onward are surplus. With 6 cells and 4 designs, i is 4, so
        // children 4 and 5 are destroyed.
        List<GameObject> _GoList = new List<GameObject>();
        while (i < _ItemCount)
        {
            _GoList.Add(WorksRt.GetChild(i).gameObject);
            i++;
        }
        for (int j = 0; j < _GoList.Count; j++)
        {
            Destroy(_GoList[j]);
        }
    }

    /// <summary>
    /// 关闭弹板
    /// </summary>
    private void HidePopup()
    {
        MusicManager.Instance.PlayClose();
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }
}
