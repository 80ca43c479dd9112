/*
 * Checks shared model types on their own: the stream SHA-256 helper, the JSON names of the SendOwl
 * and Shopify payloads, how the user model is serialized, and the data-annotation validation of
 * user requests. Each test builds its own inputs and needs no services and no call order.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using SylaLix.Shared.PublicApi.SendOwl;
using SylaLix.Shared.PublicApi.Shopify;
using SylaLix.Shared.PublicApi.User;
using SylaLix.Shared.Utils.Models.Cryptography;

namespace SylaLix.Tests.Shared;

public class ModelTests
{
    [Fact]
    public void Sha256_OfAStream()
    {
        // Expected digest of the three bytes in uppercase hex. Passing false below must give the
        // same digest in lowercase.
        const string abc = "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD";
        Assert.Equal(abc, Hash.Sha256(new MemoryStream("abc"u8.ToArray())));
        Assert.Equal(abc.ToLowerInvariant(), Hash.Sha256(new MemoryStream("abc"u8.ToArray()), false));

        // A 1 MiB zero-filled buffer is hashed by 32 parallel calls, each with its own stream, so
        // shared state between calls would show. Every result must match the framework's one-shot
        // SHA256 as formatted by Convert.ToHexString, which is uppercase.
        var data = new byte[1 << 20];
        var hashes = new string[32];
        Parallel.For(0, hashes.Length, i => hashes[i] = Hash.Sha256(new MemoryStream(data)));
        Assert.All(hashes, hash => Assert.Equal(Convert.ToHexString(SHA256.HashData(data)), hash));
    }

    [Fact]
    public void SendOwlAndShopify_ReadAndWriteTheirJsonNames()
    {
        // The payload uses snake_case names and nests each item under a cart_item key.
        // "in_dispute" must map to the InDispute enum value.
        var request = JsonSerializer.Deserialize<SendOwlOrderWebHookRequest>(
            """{"order":{"id":7,"state":"in_dispute","buyer_email":"ann@example.com","cart":{"cart_items":[{"cart_item":{"product_id":3,"quantity":2}}]}}}""")!;
        Assert.Equal(SendOwlOrderState.InDispute, request.Order!.State);
        Assert.Equal(3, request.Order.Cart!.CartItems![0].CartItem!.ProductId);

        // Writing confirms that the state enum is written as a snake_case string and that
        // LocalSystemOrderId goes out under the sendowl_order_id name.
        var json = JsonSerializer.Serialize(new SendOwlOrderRoot { Order = new SendOwlOrder { State = SendOwlOrderState.Complete, LocalSystemOrderId = 9 } });
        Assert.Contains("\"state\":\"complete\"", json);
        Assert.Contains("\"sendowl_order_id\":9", json);

        var metafields = JsonSerializer.Deserialize<ShopifyMetafieldResponse>("""{"metafields":[{"id":1,"key":"k","value":"v"}]}""")!;
        Assert.Equal(("k", "v"), (metafields.Metafields![0].Key, metafields.Metafields[0].Value));
    }

    [Fact]
    public void User_NeverWritesThePassword()
    {
        var user = new User { FirstName = "Ann", LastName = "Lee", Password = "secret" };

        var json = JsonSerializer.Serialize(user);

        // FullName joins the first and last names with one space, yet like the password it must
        // not appear in the JSON.
        Assert.Equal("Ann Lee", user.FullName);
        Assert.DoesNotContain("secret", json);
        Assert.DoesNotContain("FullName", json);
        // The password is ignored when reading as well, so a password sent in JSON never reaches
        // the model.
        Assert.Null(JsonSerializer.Deserialize<User>("""{"Password":"secret"}""")!.Password);
    }

    [Fact]
    public void Requests_HoldTheirValidationAttributes()
    {
        // Passing true checks every validation attribute on each property, not only Required.
        static bool Valid(object request) =>
            Validator.TryValidateObject(request, new ValidationContext(request), null, true);

        Assert.True(Valid(new RegisterUserRequest { FirstName = "Ann", LastName = "Lee", Email = "ann@example.com", Phone = "+1 555 0100" }));
        // Only the e-mail differs from the passing request above, so the failure comes from the
        // e-mail format check.
        Assert.False(Valid(new RegisterUserRequest { FirstName = "Ann", LastName = "Lee", Email = "not an e-mail" }));
        // Fails when Phone is left out, although the names and e-mail are valid.
        Assert.False(Valid(new UserPhoneRequest { FirstName = "Ann", LastName = "Lee", Email = "ann@example.com" }));
        // Setting only Email and Password is not enough for this request to pass.
        Assert.False(Valid(new UserPasswordRequest { Email = "ann@example.com", Password = "secret" }));
    }
}
