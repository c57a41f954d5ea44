/*
 * Tests the three MilenorStorage buckets through their callbacks, after the constructor wakes a
 * storage component. Set reports the key, and Get reports the key and the value. Failures come
 * back as Error values such as NoSuchKeyError and ConflictError.
 */
using System.Collections.Generic;
using Xunit;

public class StorageTests
{
	public StorageTests()
	{
		Unity.Create<MilenorStorage>();
	}

	[Fact]
	public void SetThenGet()
	{
		string setKey = null, value = null;
		MilenorStorage.UserBucket.Set("save", "level=3", key => setKey = key, null);
		MilenorStorage.UserBucket.Get("save", (key, got) => value = got, null);
		Assert.Equal("save", setKey);
		Assert.Equal("level=3", value);
	}

	[Fact]
	public void StorageRules()
	{
		List<string> errors = new List<string>();
		// Each failure is recorded as "key:error", so one assertion checks the order and the
		// content of all three.
		MilenorStorage.GetErrorHandler onGetError = (key, error) => errors.Add(key + ":" + error);

		// A missing key.
		MilenorStorage.ClientBucket.Get("never-set", null, onGetError);
		// The buckets are apart.
		MilenorStorage.UserBucket.Set("apart", "1", null, null);
		// A key set in UserBucket is missing from the other two buckets.
		MilenorStorage.ClientBucket.Get("apart", null, onGetError);
		MilenorStorage.DistributionChannelBucket.Get("apart", null, onGetError);
		Assert.Equal(new[] { "never-set:NoSuchKeyError", "apart:NoSuchKeyError", "apart:NoSuchKeyError" }, errors);

		// Setting the value the server holds conflicts, with both values.
		string conflict = null;
		MilenorStorage.DistributionChannelBucket.Set("coins", "10", null, null);
		// Setting the same value again conflicts and reports both values: key coins, local 10 and
		// remote 10 give "coins:ConflictError:10:10".
		MilenorStorage.DistributionChannelBucket.Set("coins", "10", null, (key, error, local, remote) => conflict = $"{key}:{error}:{local}:{remote}");
		Assert.Equal("coins:ConflictError:10:10", conflict);

		// Get by account ids answers the accounts that hold the key.
		Dictionary<string, string> values = null;
		MilenorStorage.Error? byIdError = null;
		// Only accounts that hold the key come back. account-1 holds coins and someone-else does
		// not, so the result is {account-1: 10}. Asking only for someone-else gives
		// NoSuchKeyError.
		MilenorStorage.DistributionChannelBucket.Get(new[] { "someone-else", "account-1" }, "coins", (key, got) => values = got, null);
		MilenorStorage.DistributionChannelBucket.Get(new[] { "someone-else" }, "coins", null, (key, error) => byIdError = error);
		Assert.Equal(new Dictionary<string, string> { { "account-1", "10" } }, values);
		Assert.Equal(MilenorStorage.Error.NoSuchKeyError, byIdError);
	}
}
