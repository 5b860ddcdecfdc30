// Stand-in for the product's message-hub server: an ASP.NET Core SignalR hub at /messagehub.
// Each agent's message (the JSON of a MessageParams) goes to every other connected agent; a
// message whose header names a Target (a reply) goes to that agent only. The hub stamps the
// sender's connection id into the header so that replies can find it.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MessageHubServer
{
    public class MessageHub : Hub
    {
        public Task Send(string message)
        {
            JsonNode node = JsonNode.Parse(message);
            if (node["Header"] is not JsonObject header)
            {
                header = new JsonObject();
                node["Header"] = header;
            }
            header["Sender"] = Context.ConnectionId;
            string target = header["Target"]?.GetValue<string>();
            string relayed = node.ToJsonString();
            return string.IsNullOrEmpty(target)
                ? Clients.Others.SendAsync("Receive", relayed)
                : Clients.Client(target).SendAsync("Receive", relayed);
        }
    }

    public static class HubServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        public const string HubPath = "/messagehub";

        /// <summary>
        /// Starts the hub on url (port 0 picks a free port) and returns it; HubUrl tells where
        /// agents find it.
        /// </summary>
        public static WebApplication Start(string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSignalR();
            WebApplication app = builder.Build();
            app.Urls.Add(url);
            app.MapHub<MessageHub>(HubPath);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static string HubUrl(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + HubPath;

        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : DefaultUrl;
            WebApplication app = Start(url);
            Console.WriteLine($"Message hub listening at {HubUrl(app)}; Ctrl+C stops it.");
            app.WaitForShutdown();
        }
    }
}
