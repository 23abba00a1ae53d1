using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 输入缓存管理: the local player's latest accepted inputs, newest last, at most MAX_INPUT.
    /// </summary>
    public sealed class InputCacheComponent : DomeComponent
    {
        private const int MAX_INPUT = 100;

        private Queue<InputCache> inputs = new Queue<InputCache>();

        public void Enqueue(InputCache input)
        {
            inputs.Enqueue(input);
            if (inputs.Count > MAX_INPUT)
                inputs.Dequeue();
        }
    }
}
