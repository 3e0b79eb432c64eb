/*
 * Reports loading progress from 0 to 1 with a status text. Down opens a sub-range of the given
 * size at the current progress, so UpdateProgress inside it advances by the sub-range's share; Up
 * closes it and moves to its end.
 */
using System;
using System.Collections.Generic;

namespace Garlarel.UI
{
    public class ProgressNotifier
    {
        private readonly Stack<(float start, float scale)> _ranges = new Stack<(float, float)>();
        private float _scale = 1;

        public float Progress { get; private set; }
        public string Text { get; private set; }
        public event Action<ProgressNotifier> Changed;

        public void UpdateProgress(float delta)
        {
            Progress += delta * _scale;
            Changed?.Invoke(this);
        }

        public void UpdateText(string text)
        {
            Text = text;
            Changed?.Invoke(this);
        }

        public void Down(float size)
        {
            _ranges.Push((Progress, _scale));
            _scale *= size;
        }

        public void Up()
        {
            var (start, scale) = _ranges.Pop();
            Progress = start + _scale;
            _scale = scale;
            Changed?.Invoke(this);
        }
    }
}
