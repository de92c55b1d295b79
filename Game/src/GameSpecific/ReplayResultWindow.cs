/*
 * Result window whose detach target is the replays window.
 */
using System;

namespace GameSpecific
{
    public class ReplayResultWindow : ResultWindow
    {
        protected override String GUI { get => StringCodec.DecodeBase64Text(""); }

        /// <summary>
        /// Each read of this property constructs a new ReplaysWindow.
        /// </summary>
        protected override DefaultMenuWindow DefaultDetachWindow { get => new ReplaysWindow(); }
    }
}
