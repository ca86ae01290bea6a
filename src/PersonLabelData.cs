/*
 * Plain data holder for a person row: head and comment images plus text fields.
 */
using UnityEngine;

public class PersonLabelData
{
    public Texture headImage;
    public string userName;
    public string timeText;
    public string commentText;
    public Texture commentImage;
    public string conmentTitle;
}
