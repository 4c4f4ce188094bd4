/*
 * Runs a serialized sequence of interaction groups, one after another, and answers queries about
 * the item types they contain. StartExcute starts a coroutine that hands each group to the Excute
 * delegate, waits the number of seconds GetLength returns for that group, then moves on to the
 * next group. After the last wait it raises OnInteractionEnd. The query members walk every group's
 * items and skip groups whose items array is null.
 */
using System;
using System.Collections;
using UnityEngine;

public class InteractionWrap : MonoBehaviour
{
    public int index = 0;
    public long userID = 0;

    /// <summary>
    /// Groups run in array order. An empty array finishes at once and still raises
    /// OnInteractionEnd.
    /// </summary>
    public InteractionGroup[] interactions = new InteractionGroup[0];

    /// <summary>
    /// Invoked without a null check, so it must be assigned before StartExcute.
    /// </summary>
    public Func<InteractionWrap,InteractionGroup, float> GetLength;
    /// <summary>
    /// Called once for each group as that group's turn begins. Like GetLength, it is invoked
    /// without a null check.
    /// </summary>
    public Action<InteractionWrap,InteractionGroup> Excute;
    /// <summary>
    /// Not raised if StopExcute cancels the run first.
    /// </summary>
    public Action OnInteractionEnd;

    public Transform currentUser; 

    void Awake()
    { 
    }

    /// <summary>
    /// Each call starts its own independent run, so calling it twice plays the sequence twice at
    /// once.
    /// </summary>
    public void StartExcute()
    {
        StartCoroutine(ExcuteAll());
    }

    /// <summary>
    /// Stops every coroutine on this behaviour, which cancels any pending wait and the end
    /// callback.
    /// </summary>
    public void StopExcute()
    {
        StopAllCoroutines();
    }

    IEnumerator ExcuteAll()
    {
        foreach (var interaction in interactions)
        {
            // Yielding the nested coroutine makes the next group wait until this group's delay has
            // ended.
            yield return ExcuteInteractionGroup(interaction);
        }
        
        if (OnInteractionEnd != null)
            OnInteractionEnd();
    }
    
    IEnumerator ExcuteInteractionGroup(InteractionGroup group)
    {
        Excute(this, group);
        // Example: with lengths 1.5 and 2, the second Excute call comes 1.5 s after start and
        // OnInteractionEnd about 3.5 s after start.
        yield return new WaitForSeconds(GetLength(this, group));
    }

    /// <summary>
    /// Same result as HaveInteractionType(ActorChangeEquip). It returns at the first match.
    /// </summary>
    public bool HaveChangeEquip
    {
        get
        {
            foreach (var interactionGroup in interactions)
            {
                if (interactionGroup.items == null) continue;
                foreach (var interactionItem in interactionGroup.items)
                {
                    if (interactionItem.type == InteractionType.ActorChangeEquip)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public bool HaveInteractionType(InteractionType type)
    {
        for (int x = 0; x < interactions.Length; x++)
        {
            if (interactions[x].items != null)
            {
                for (int y = 0; y < interactions[x].items.Length; y++)
                {
                    if (interactions[x].items[y].type == type)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a new list in group order, then item order. The list is empty, not null, when
    /// nothing matches.
    /// </summary>
    public System.Collections.Generic.List<InteractionItem> GetInteractionItem(InteractionType type)
    {
        System.Collections.Generic.List<InteractionItem> result =
            new System.Collections.Generic.List<InteractionItem>();

        for (int x = 0; x < interactions.Length; x++)
        {
            if (interactions[x].items != null)
            {
                for (int y = 0; y < interactions[x].items.Length; y++)
                {
                    if (interactions[x].items[y].type == type)
                    {
                        result.Add(interactions[x].items[y]);
                    }
                }
            }
        }

        return result;
    }

    [Serializable]
    public class InteractionGroup
    {
        public InteractionItem[] items;
    }

    public enum InteractionType
    {
        ActorInteractionAnimation = 1,  //角色交互动画
        ObjectPlayAnimation = 2,        //场景动画
        ActorSpeak = 3,                 //角色说话
        ActorChangeEquip = 4,           //角色换装备
        ActorSingleAnimation = 5,       //同屏 角色播放动画
        ShowPanel = 6,                  //显示面板
        ObjectLocalPlayAnimation = 7,   //CommonAnimation 直接单个动画 播放
    }
    
    [Serializable]
    public class InteractionItem
    {
        public InteractionType type;
        public string param;
        public float seconds= 0.0f;
    }
}
