// Plays Unity's part: creates the SDK's components, sends them Awake, runs a short game script, then sends OnApplicationQuit.
using System;
using System.Reflection;

// The same three objects get Awake here and OnApplicationQuit at the end. Messages go out in array
// order.
object[] components = { new MilenorSocialManager(), new MilenorStorage(), new MilenorPayment() };
foreach (object component in components)
	Send(component, "Awake");

SharingRequest post = new SharingRequest { title = "Level 3", message = "I made it to level 3!" };
// Each SDK call below takes a success handler and an error handler. The handlers only print, so
// the output shows which path each call took.
MilenorSocialManager.Share(post, SocialService.Facebook,
	(postId, service) => Console.WriteLine($"shared to {service}: post {postId}"),
	(error, service) => Console.WriteLine($"share to {service} failed: {error}"));

AppRequest request = new AppRequest { userIds = new[] { "friend-1", "friend-2" }, title = "Help", message = "Send me a life" };
MilenorSocialManager.SendAppRequest(request, SocialService.Facebook,
	service => Console.WriteLine($"app request sent on {service}"),
	(error, service) => Console.WriteLine($"app request on {service} failed: {error}"));

// Besides the key and the error, the set-error handler receives a local value and a remote value;
// StorageTests shows both filled on a ConflictError.
MilenorStorage.UserBucket.Set("save", "level=3",
	key => Console.WriteLine($"stored {key}"),
	(key, error, local, remote) => Console.WriteLine($"storing {key} failed: {error}"));
MilenorStorage.UserBucket.Get("save",
	(key, value) => Console.WriteLine($"got {key}: {value}"),
	(key, error) => Console.WriteLine($"getting {key} failed: {error}"));

// The handlers are attached before InitializeLocal and PurchaseProduct, so reports raised during
// those calls get printed.
MilenorPayment.ProcessInitializeSuccess += message => Console.WriteLine($"payment ready: {message}");
MilenorPayment.ProcessInitializeError += (error, message) => Console.WriteLine($"payment failed to start: {error} {message}");
MilenorPayment.ProcessPurchaseProgress += purchase => Console.WriteLine($"purchase of {purchase.productID}: {purchase.status} ({purchase.statusString})");
// The catalog is a JSON array of products with productId, name and price, followed by a bundle id.
// GetProducts then lists these entries.
MilenorPayment.InitializeLocal("[{\"productId\":\"gems\",\"name\":\"100 Gems\",\"price\":\"$0.99\"},{\"productId\":\"no_ads\",\"name\":\"No Ads\",\"price\":\"$2.99\"}]", "com.example.game");
foreach (MilenorPayment.Product product in MilenorPayment.GetProducts(false))
	Console.WriteLine($"product {product.productId}: {product.name} at {product.price}");
// The purchase result arrives through ProcessPurchaseProgress, not through a callback argument.
MilenorPayment.PurchaseProduct("gems");

foreach (object component in components)
	Send(component, "OnApplicationQuit");

static void Send(object component, string message)
{
	// Only non-public instance methods with this exact name are found. A public Awake would not be
	// called.
	MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic);
	// A component without the method is skipped silently. The tests' Unity.Send has no such check
	// and would throw instead.
	if (method != null)
		method.Invoke(component, null);
}
