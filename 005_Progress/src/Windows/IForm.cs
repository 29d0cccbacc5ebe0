/*
 * A form that carries a ProHandle and links to the next and previous forms, forming a chain.
 */
using Progress.ClrBridge;
using System;

namespace Progress.Windows
{
    public interface IForm
    {
		ProHandle ProWinHandle { get; set; }
        IForm NextForm { get; }
        IForm PrevForm { get; }
    }
}
