/*
 * Contract with two read-write flags: whether channel selection is allowed, and visibility.
 */
namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      public interface IChannelSelector
      {
        bool AllowChannelSelection { get; set; }
        bool Visible { get; set; }
      }
    }
  }
}
