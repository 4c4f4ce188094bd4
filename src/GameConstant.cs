/*
 * Shared enums for how resources are loaded, what kind of asset a bundle load returns, and names
 * for virtual temporary entities.
 */
using System;


    /// <summary>
    /// 资源加载方式
    /// </summary>
    public enum ResourceLoadMode
    {
        Local = 0,
        Start = 1,
        OnDemand = 2
    }

    /// <summary>
    /// 资源返回类型
    /// </summary>
    public enum AssetBundleReturnType
    {
        None = 0,
        Object = 1,
        Prefab = 2,
        Scene = 3,
        AdditiveScene = 4,
    }

    public enum VirtualTempObjectEntityName
    {
        SceneObject,
        Role
    }
