/*
 * Base for components that fill one cell from a data item of type T.
 */
using UnityEngine;

public abstract class BaseCellInit<T> : MonoBehaviour
{
    public abstract void Init(T CellData);
}
