using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 路标: one cell of a dungeon layout's walking grid. point is its cell (x, y) in the layout, pos
/// the world position of its middle and size its width. A unit placed on it (unitCore) with its
/// trigger either leaves it walkable (EBlank) or takes it (EUnit); a unit bigger than one cell also
/// takes the nodes in shareNode, which then point at the same unit and trigger.
/// </summary>
public class NavNode
{
    public Vector2 point;
    public Vector3 pos;
    public float size;
    public ENodeStatus State = ENodeStatus.EBlank;
    public DomeUnitCore unitCore;
    public ITrigger Trigger;
    public List<NavNode> shareNode;
}
