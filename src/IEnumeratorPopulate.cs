using System.Collections;

// A dialog whose content is filled in by a coroutine (run by DialogGridItem).
public interface IEnumeratorPopulate
{
	IEnumerator Populate();
}
