/*
 * Shows up to nine top designs for one mission. Init stores the mission id and sends a game_info
 * request of type 5 that carries this id. The success callback copies the returned designs and
 * players into lists and fills the grid. Cells are TopDesignCtr objects cloned from a hidden
 * template and kept in m_grid, so they are reused across updates, and surplus cells are hidden.
 */
using UnityEngine;
using XLua;

[Hotfix]
public class TopDesignsMgr : MonoBehaviour {
    [SerializeField] private TopDesignCtr m_grid0;

    /// <summary>
    /// Cell pool whose index 0 is the template itself, so the template serves as the first cell.
    /// </summary>
    private System.Collections.Generic.List<TopDesignCtr> m_grid = new System.Collections.Generic.List<TopDesignCtr>();
    private int m_MissionId;
    private System.Collections.Generic.List<DesignBean> m_DesignBeanList = new System.Collections.Generic.List<DesignBean>();
    private System.Collections.Generic.List<PlayerBean> m_PlayerBeanList = new System.Collections.Generic.List<PlayerBean>();

    private void Awake(){
        // Hidden until a response fills it, so an empty result shows nothing.
        m_grid0.gameObject.SetActive(false);
        m_grid.Add(m_grid0);
    }
    public void Init(int MissionId){
        m_MissionId = MissionId;
        RequestDesingsList();
    }
    private void RequestDesingsList(){
        GameInfoReceive data = new GameInfoReceive{
            type = 5,
            ids = new long[]{
                m_MissionId,
            }
        };
        var reqStr = JsonUtility.ToJson(data);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "game_info", reqStr, RequestDesingsListSuccess);
    }
    private void RequestDesingsListSuccess(BackBean ReceiveData){
        // A failed response returns early, leaving the lists and grid as they were.
        if(!NetworkClient.Instance.IsRequestSucceed(ReceiveData))
            return ;

        var backInfo = JsonUtility.FromJson<GameInfoBack>(ReceiveData.backStr);
        m_DesignBeanList.Clear();
        m_DesignBeanList.AddRange(backInfo.designs);
        m_PlayerBeanList.Clear();
        m_PlayerBeanList.AddRange(backInfo.players);

        UpdateDesignsList(m_DesignBeanList, m_PlayerBeanList);
    }
    private void UpdateDesignsList(System.Collections.Generic.List<DesignBean> designBeanList, System.Collections.Generic.List<PlayerBean> playerBeanList){
        int i = 0;
        // At most 9 cells are shown: 12 designs fill cells 0 to 8, while 3 designs fill cells 0 to
        // 2 and hide the rest.
        int count = Mathf.Clamp(designBeanList.Count, 0, 9);

        for ( ; i < count; i++){
            var designBean = designBeanList[i];
            // The player at index i is paired with the design at index i.
            var playerBean = playerBeanList[i];
            if( i >= m_grid.Count){
                // New cells are cloned under the template's parent with scale one and kept in the
                // pool for later calls.
                TopDesignCtr grid = Instantiate(m_grid0);
                grid.transform.SetParent(m_grid0.transform.parent);
                grid.transform.localScale = Vector3.one;
                m_grid.Add(grid);
            }
            var curGrid = m_grid[i];
            curGrid.gameObject.SetActive(true);
            curGrid.Init(designBean, playerBean);
        }
        // After the loop, i equals count, so cells past the shown designs are hidden rather than
        // destroyed.
        for (int j = i; j < m_grid.Count; j++){
            m_grid[j].gameObject.SetActive(false);
        }
    }
}
