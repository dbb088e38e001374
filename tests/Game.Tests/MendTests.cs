using System.Collections;
using SimpleJSON;
using Xunit;

public class MendTests
{
	[Fact]
	public void ArrayListReaderGivesNullForAnotherTypeOrPastTheEnd()
	{
		ArrayList list = "[{\"a\":2},\"x\"]".arrayListFromJson();
		Assert.Equal(2, list.GetKey<Hashtable>(0).GetInt("a"));
		Assert.Null(list.GetKey<Hashtable>(1));
		Assert.Null(list.GetKey<string>(2));
	}
}
