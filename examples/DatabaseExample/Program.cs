// Does the host program's part for the database library: registers the services, creates the
// schema, then creates, finds and signs in a user and stores an event rule.
// Usage: dotnet run --project examples/DatabaseExample -- <new database file>
using System.Security.Claims;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using qualelia.MS.Server.Database;
using qualelia.MS.Server.Database.Entities;
using qualelia.MS.Server.Database.Entities.Extensions;
using qualelia.MS.Server.Database.IdentityExtensions;
using qualelia.MS.Utilities.Internal.Monitoring.Events;

// Exactly one argument, the path of a database file, is accepted; any other count prints the usage
// line and ends with exit code 1.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: DatabaseExample <new database file>");
    return 1;
}

var services = new ServiceCollection();
services.AddLogging();
// Identity's core services are registered for User, with Role as its role type; the user and role
// managers themselves are made per context by the factories resolved below.
services.AddIdentityCore<User>().AddRoles<Role>();
// What SignInManager takes besides the managers. The sign-in manager itself comes from
// SignInManagerFactory, so AddSignInManager, whose services need a registered user store, is not called.
services.AddHttpContextAccessor();
services.AddAuthentication();
// The sign-in manager takes a user confirmation service, and the default implementation is the one
// registered here.
services.AddTransient<IUserConfirmation<User>, DefaultUserConfirmation<User>>();
// The context and manager factories resolved below must be registered by this point, since
// GetRequiredService throws for any service left unregistered.
services.AddDbServices(args[0]);
using var provider = services.BuildServiceProvider();

var dbFactory = provider.GetRequiredService<IApplicationDbContextFactory>();
var userManagerFactory = provider.GetRequiredService<UserManagerFactory>();
var roleManagerFactory = provider.GetRequiredService<RoleManagerFactory>();

// The first context writes everything and is disposed before the second reads, so the lookups
// below go to the file instead of returning objects this context already tracks.
using (var db = dbFactory.CreateDbContext(true))
{
    // EnsureCreated returns false when the database already exists, so an existing file ends the
    // run with code 1 before anything is written.
    if (!db.Database.EnsureCreated())
    {
        Console.Error.WriteLine($"{args[0]}: the schema already exists; the database file must be new");
        return 1;
    }
    Console.WriteLine("schema created");

    var roleManager = roleManagerFactory.CreateRoleManager(db);
    var role = new Role { Name = "Operators", Sid = "S-1-5-21-100" };
    // Each Identity call's result is printed as it is, so a failure shows in the output without
    // stopping the run.
    Console.WriteLine($"create role {role.Name}: {await roleManager.CreateAsync(role)}");
    Console.WriteLine($"add role claim: {await roleManager.AddClaimAsync(role, new Claim("permission", "agents.change"))}");

    var userManager = userManagerFactory.CreateUserManager(db);
    var user = new User { UserName = "alice", Email = "alice@example.org", Sid = "S-1-5-21-1001" };
    Console.WriteLine($"create user {user.UserName}: {await userManager.CreateAsync(user, "Secret-123")}");
    Console.WriteLine($"add {user.UserName} to {role.Name}: {await userManager.AddToRoleAsync(user, role.Name)}");

    db.EventRules.Add(new EventRuleEntity
    {
        Category = EventCategory.Cpu,
        RuleSettingsJson = "{\"threshold\":90,\"durationSeconds\":60}",
        Enabled = true,
        NotificationSeverity = EventRuleNotificationSeverity.Alarm,
    });
    // SaveChanges returns the number of rows it wrote, counting any change still pending in this
    // context, not only the event rule.
    Console.WriteLine($"event rules saved: {db.SaveChanges()}");
}

using (var db = dbFactory.CreateDbContext(false))
{
    var userManager = userManagerFactory.CreateUserManager(db);
    var roleManager = roleManagerFactory.CreateRoleManager(db);

    var bySid = await userManager.FindBySidAsync("S-1-5-21-1001");
    var byName = await userManager.FindByNameAsync("alice");
    // UserRoles and each Role are read straight off the found user without being loaded here, so
    // the role names and claims come from what the lookup itself returned.
    Console.WriteLine($"find by sid: {bySid?.UserName}, roles: {string.Join(", ", bySid!.UserRoles!.Select(y => y.Role!.Name))}");
    Console.WriteLine($"find by name: {byName?.UserName} ({byName?.Sid}), role claims: "
        + string.Join(", ", byName!.UserRoles!.SelectMany(y => y.Role!.Claims).Select(y => $"{y.ClaimType}={y.ClaimValue}")));
    Console.WriteLine($"find role by sid: {(await roleManager.FindBySidAsync("S-1-5-21-100"))?.Name}");

    var signInManager = provider.GetRequiredService<SignInManagerFactory>().CreateSignInManager(userManager, roleManager);
    // With false as the last argument a wrong password is not counted toward lockout, so both
    // checks can run in turn on the same user.
    Console.WriteLine($"right password: {await signInManager.CheckPasswordSignInAsync(byName, "Secret-123", false)}");
    Console.WriteLine($"wrong password: {await signInManager.CheckPasswordSignInAsync(byName, "wrong", false)}");

    var principal = await provider.GetRequiredService<UserClaimsPrincipalFactoryFactory>()
        .CreateUserClaimsPrincipalFactoryManager(userManager, roleManager).CreateAsync(byName);
    Console.WriteLine("principal claims: " + string.Join(", ", principal.Claims
        .Where(y => y.Type == ClaimTypes.Role || y.Type == "permission").Select(y => $"{y.Type}={y.Value}")));

    // Single throws unless exactly one event rule is stored; ToEventRule turns its JSON text into
    // settings.
    Console.WriteLine($"event rule: {db.EventRules.Single().ToEventRule()}");
}
return 0;
