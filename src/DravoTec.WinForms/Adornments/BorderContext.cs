/*
 * Holds the state for one border: the owning painter, its border type, and a mutex, which only
 * Attach creates, along with setting the owner.
 */
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Threading;


namespace DravoTec.WinForms.Adornments
{
  internal struct BorderContext
  {
    internal AdornmentPainter Owner;
    internal Mutex Lock;
    internal ImageBorderType BorderType;

    public void Attach(AdornmentPainter owner)
    {
      this.Owner = owner;
      this.Lock = new Mutex();
    }
  }
}
