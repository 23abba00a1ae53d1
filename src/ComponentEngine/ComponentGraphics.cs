/*
 * One static DrawScaleTexture member without initializer, default until set.
 */
using UnityEngine;

//全局函数或公共数据类
namespace ComponentEngine
{
    public class ComponentGraphics
    {
        public static DrawScaleTexture DrawScaleTexture;
    }
}
