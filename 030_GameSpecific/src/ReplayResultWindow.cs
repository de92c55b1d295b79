using Cursors;
using System;

namespace GameSpecific
{
    public class ReplayResultWindow : ResultWindow
    {
        protected override String GUI { get => d.aq(""); }

        protected override DefaultMenuWindow DefaultDetachWindow { get => new ReplaysWindow(); }
    }
}
