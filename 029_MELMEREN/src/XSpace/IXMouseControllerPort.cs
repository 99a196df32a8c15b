/*
 * Point where IXMouseController instances are attached and later detached again.
 */
namespace MELMEREN.XSpace
{
	public interface IXMouseControllerPort
  {
    void Attach(IXMouseController controller);
    void Detach(IXMouseController controller);
  }
}
