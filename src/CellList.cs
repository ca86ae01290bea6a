// 临时数据
public class CellList
{
    /// <summary>
    /// Date of the group as "year-month-day", which the cell parses for its hot window.
    /// </summary>
    public string currentData;         // 当前区域time(当id改变，动态获取设置time并传入cell)
    /// <summary>
    /// 0 marks an empty placeholder cell.
    /// </summary>
    public int furnitureId;     // id
}
