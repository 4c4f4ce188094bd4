/*
 * Component that tags a game object with a numeric id and arbitrary data.
 */
using UnityEngine;

public class DataObject : MonoBehaviour
{
    public long id;
    public long ID { get { return id; } set { id = value; } }
    public object Data { get; set; }
}
