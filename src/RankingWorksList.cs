/*
 * Builds a horizontally scrolling ranking of design works. SetData resets the cells, groups the
 * works by mission ID in first-seen order, orders each group by star from high to low, keeps at
 * most five per group and hands the joined list to the base class's InitUILoop. CreateCellFunc
 * binds each item to a RankingWorksListRect cell and marks the first and last item when there are
 * more than two. Each frame, Update runs the base update and sets the mission title from the cells
 * between LeftBoard and RightBoard. A mouse release starts GoCenter for those cells, and a press
 * stops it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;
[Hotfix]
public class RankingWorksList : UILoopPlus<DesignBean>
{
    //作品预制件与父节点
    public GameObject personPerfabe;
    public RectTransform desParent;
    public Text missionText;
    private List<DesignBean> getDesignList;
    /// <summary>
    /// Each cell receives this list and looks up its work's author in it by userId.
    /// </summary>
    private List<PlayerBean> getUseList;
    //左右界限
    public Transform LeftBoard;
    public Transform RightBoard;
    //游戏内作品数量判定
    public GameObject nonePicObj;
    /// <summary>
    /// Number of works left after the top-five cut; CreateCellFunc marks first and last cells only
    /// when it is above 2.
    /// </summary>
    public int count;
    //设置是否为队列中首尾
    private DesignBean firstRect;
    private DesignBean lastRect;
    public RectTransform content;

    /// <summary>
    /// 用到Update进行中部Text内容的刷新
    /// </summary>
    void Update()
    {

        base.BaseUpdate();
        //刷新中间任务文字显示
        foreach (Transform unit in desParent)
        {
            // Only cells between the two boards set the title (the "NonePicObj" placeholder is no
            // cell); if several are between them, the last child in order wins.
            if (unit.GetComponent<RankingWorksListRect>() != null && unit.position.x > LeftBoard.position.x && unit.position.x < RightBoard.position.x)
            {
                int MissionID = unit.GetComponent<RankingWorksListRect>().rectDesignData.missionId;
                //0判定，-1或其他：没有任务希望物品
                if (MissionID != 0)
                {
                    //当刷新文字显示时，接近中心物体也进行一次判定
                    int TextID = MissionMeta.Get(MissionID).MissionNameId;
                    // Mission text stores line breaks as the two characters backslash and n, which
                    // become real newlines here. A missionId of 0 leaves the previous title
                    // showing.
                    missionText.text = MissionContentMeta.Get(TextID).TextContent.Replace("\\n", "\n");
                }
            }
        }
        //图片停止时回正
        if (Input.GetMouseButtonUp(0))
        {
            
            // Recentering runs only while the content's x lies inside its scroll range, from 0
            // down to minus its width. With a width of 1200, x = -300 recenters and x = 50 does
            // not.
            if (content.anchoredPosition.x < 0 && content.anchoredPosition.x > -content.sizeDelta.x)
            {
                foreach (Transform unit in desParent)
                {
                    if (unit.position.x > LeftBoard.position.x && unit.position.x < RightBoard.position.x)
                    {
                        if (unit.position.x > LeftBoard.position.x && unit.position.x < RightBoard.position.x)
                        {
                            // One coroutine starts per cell found between the boards, and each of
                            // them moves the same content.
                            StartCoroutine(GoCenter(unit));
                           
                        }
                    }
                }
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            // A new press stops every coroutine on this component, so a running GoCenter does not
            // pull against the drag.
            StopAllCoroutines();
            
        }
       
    }
/// <summary>
/// 设置用户数据与图像数据
/// </summary>
/// <param name="userList"></param>
/// <param name="worksData"></param>
    public void SetData(List<PlayerBean> userList, List<DesignBean> worksData)
    {
        //在设置新的数据之前清空之前的数据
        CleanRt();
        //判断是否有任务需求物品，决定显示站位图像还是进行页面添加
        if (userList.Count == 0 || worksData.Count == 0)
        {
             //隐藏界限文字
            missionText.transform.parent.gameObject.SetActive(false);
            // With no users or no works, the title is hidden and the placeholder shown. The
            // pipeline below still runs and starts the loop with an empty list.
            nonePicObj.SetActive(true);
        }
        else
        {
            //显示界限文字
            missionText.transform.parent.gameObject.SetActive(true);
            nonePicObj.SetActive(false);
        }
        //获取用户数据
        getUseList = userList;
        //获取作品数据
        getDesignList = worksData;
        //核对作品数据的任务ID
        var missionIds = CheckGroup(worksData);
        //通过ID判断该作品属于哪个分组
        var classificationedWorks = ClassificationWorks(missionIds, worksData);
        //分组排序
        SortWorksGroup(classificationedWorks);
        //截取每一组前5名
        var resortWorks = PickWorks(classificationedWorks);
        //记录总共作品的数量
        count = resortWorks.Count;
        // With no works, firstRect and lastRect keep the values from the previous call; they are
        // read only when count is above 2.
        if (count > 0)
        {
            firstRect = resortWorks[0];
            lastRect = resortWorks[resortWorks.Count - 1];
        }
        //实施初始化
        InitUILoop(resortWorks);
    }

    protected override RectTransform CreateCellFunc(DesignBean CellData, RectTransform ParentRt, RectTransform LowCellRt)
    {
        //由CleanCellFunc判断创建个数
        RectTransform UnitCellRt;
        // A null LowCellRt clones a fresh cell. Otherwise the given cell is rebound and moved
        // under desParent.
        if (LowCellRt == null)
        {
            //克隆物体至父节点下
            UnitCellRt = Instantiate(personPerfabe, desParent).GetComponent<RectTransform>();
            // Type 1 goes to the first item and type 2 to the last, which show the cell's right
            // and left button. Every other item gets 0, which hides both, and so does every item
            // when there are one or two works. With 8 works, item 0 gets 1, items 1 to 6 get 0 and
            // item 7 gets 2.
            if (count>2)
            {
                if (CellData==firstRect)
                {
                    UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList, 1);
                }
                else
                {
                    if (CellData==lastRect)
                    {
                        UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList, 2);
                    }
                    else
                    {
                        UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList, 0);
                       
                    }
                }
            }
            else
            {
                UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList,0);
            }
           
            // Sets the clone's scale back to 1 after it is parented under desParent.
            UnitCellRt.localScale = new UnityEngine.Vector3(1, 1, 1);
          
        }
        else
        {
            //获取子节点
            UnitCellRt = LowCellRt;
            if (count > 2)
            {
                if (CellData == firstRect)
                {
                    UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList, 1);
                }
                else
                {
                    if (CellData == lastRect)
                    {
                        UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList, 2);
                    }
                    else
                    {
                        UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList, 0);

                    }
                }
            }
            else
            {
                UnitCellRt.GetComponent<RankingWorksListRect>().SetData(CellData, getUseList, 0);
            }
            UnitCellRt.SetParent(desParent);
        }
        return UnitCellRt;
    }
    //清除Rt
    public void CleanRt()
    {
        CleanCell();
    }
    /// <summary>
    /// Ignores ParentRt and removes every child of desParent except the one named NonePicObj, so
    /// the placeholder survives a reset and SetData can show it again. The children are gathered
    /// into a list before any Destroy call.
    /// </summary>
    protected override void CleanCellFunc(RectTransform ParentRt)
    {
        List<RectTransform> CheckList = new List<RectTransform>();
        foreach (RectTransform unit in desParent)
        {
            if (unit.name == "NonePicObj")
                continue;
            CheckList.Add(unit);
        }
        for (int i = 0; i < CheckList.Count; i++)
        {
            Destroy(CheckList[i].gameObject);
        }

    }
    /// <summary>
    /// Left empty, so no more works are appended when the base loop asks for them.
    /// </summary>
    protected override void AddCellFunc(List<DesignBean> CellList)
    {
    }
    //核对基因数量(筛选出不同的Group数量)
    List<int> CheckGroup(List<DesignBean> worksData)
    {
        List<int> MissionID = new List<int>();
        foreach (DesignBean unit in worksData)
        {
            if (MissionID.Contains(unit.missionId))
                continue;
            MissionID.Add(unit.missionId);
        }
        return MissionID;
    }
    //根据基因分组
    List<DesignBean>[] ClassificationWorks(List<int> missionID, List<DesignBean> works)
    {
        // Builds one list per mission ID, at the same index as in missionID. Each pass scans all
        // works, so every list keeps the works' original relative order and none is empty.
        List<DesignBean>[] sortWorks = new List<DesignBean>[missionID.Count];
        for (int i = 0; i < missionID.Count; i++)
        {
            sortWorks[i] = new List<DesignBean>();
            foreach (DesignBean unit in works)
            {
                if (unit.missionId == missionID[i])
                {
                    sortWorks[i].Add(unit);
                }
            }
        }
        return sortWorks;
    }

    //分组数据排序
    void SortWorksGroup(List<DesignBean>[] worksGroup)
    {

        for (int i = 0; i < worksGroup.Length; i++)
        {
            // An empty group would pass right = -1, and the left < right test makes that call do
            // nothing.
            QuickSort(worksGroup[i], 0, worksGroup[i].Count - 1);
        }
    }


    /// <summary>
    /// Sorts in place by star, highest first. i moves right past stars above the pivot and j moves
    /// left past stars below it; each out-of-place pair is swapped, then both sides are sorted.
    /// Works with equal stars may change their relative order.
    /// </summary>
    void QuickSort(List<DesignBean> arry, int left, int right)
    {
        if (left < right)
        {



            float privot = 0;
            //以中间值为基准进行分堆
            privot = arry[(left + right) / 2].star;
            int i = left - 1;
            int j = right + 1;
            while (true)
            {
                // 从左边开始查找
                while (arry[++i].star > privot && i < right) ;
                // 从右边开始查找 
                while (arry[--j].star < privot && j > 0) ;
                //每次查找i与j相遇则停止一次
                //停止时arry[i-1]>privot||i==0
                //停止时arry[j+1]>privot||j==right

                if (i >= j)
                    //停在leftValue比较大的位置
                    break;
                //遇到不该在左堆的值进行位置转换
                DesignBean temp = arry[i];
                arry[i] = arry[j];
                arry[j] = temp;
                //遇到不该在左堆的值进行位置转换
                //右堆同理
            }
            //右堆思路同上
            QuickSort(arry, left, i - 1);
            QuickSort(arry, j + 1, right);
        }
    }

    //重新筛选物料（每类取5个数据放入资源池->依次添加）
    List<DesignBean> PickWorks(List<DesignBean>[] workGroup)
    {
        // Takes up to five works from the front of each sorted group, keeping group order. Groups
        // of 8 and 3 works yield 5 + 3 = 8 items: the top five of the first group, then all three
        // of the second.
        List<DesignBean> freshWorks = new List<DesignBean>();
        foreach (List<DesignBean> unit in workGroup)
        {
            for (int i = 0; i < Mathf.Min(5, unit.Count); i++)
            {
                freshWorks.Add(unit[i]);
            }
        }
        return freshWorks;
    }
    //往中间校正
    System.Collections.IEnumerator GoCenter(Transform desItem)
    {

        //计算中心线(左右边界间的距离的中心点)
        var centerX = (RightBoard.position.x + LeftBoard.position.x) / 2;
        //内容物不动n点
        while (true)
        {
            if (desItem.position.x > centerX + 20)
            {
                content.position = new Vector3(content.position.x - 1000 * Time.fixedDeltaTime, content.position.y, content.position.z);
                
            }
            else 
            {
                if (desItem.position.x < centerX-20)
                {
                    content.position = new Vector3(content.position.x + 1000 * Time.fixedDeltaTime, content.position.y, content.position.z);
                }
                else
                {
                  // The last step uses the exact world-space gap, so the item ends on the midpoint
                  // rather than up to 20 units off.
                  content.position = content.position + new Vector3(centerX - desItem.position.x, 0, 0);
                    break;
                }
             
            }
            yield return new WaitForFixedUpdate();
        }

    }

}
