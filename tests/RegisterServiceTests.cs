/*
 * Checks the registration service from GetRegisterService through public calls only. A
 * registration attempt is refused, raises RegistrationFailed, and leaves the copy in Trial with an
 * empty name. Check reports Trial through CheckRegisterEvent. Device IDs are stored without
 * duplicates.
 */
using AppService;
using DllWrapper.Register;
using Xunit;

public class RegisterServiceTests
{
    [Fact]
    public void A_registration_is_refused_and_the_copy_stays_Trial()
    {
        var register = new AppService.AppService().GetRegisterService();
        int failed = 0;
        // Counting raises lets the test prove that one refused attempt raises RegistrationFailed
        // exactly once.
        register.RegistrationFailed += (s, e) => failed++;

        Assert.False(register.Register("user@example.com", "ABCD-EFGH-IJKL-MNOP"));

        Assert.Equal(1, failed);
        Assert.Equal(RegisterResult.Trial, register.RegisterResult);
        Assert.False(register.IsRegisted());
        Assert.Equal("", register.GetName());
    }

    [Fact]
    public void Check_reports_Trial()
    {
        var register = new AppService.AppService().GetRegisterService();
        RegisterResult? reported = null;
        register.CheckRegisterEvent += (s, result) => reported = result;

        register.Check(true);

        Assert.Equal(RegisterResult.Trial, reported);
    }

    [Fact]
    public void Device_IDs_are_counted_once_each()
    {
        var register = new AppService.AppService().GetRegisterService();

        Assert.True(register.AddDeviceID("device-a"));
        // Re-adding an ID returns false and does not add it again, so the two distinct IDs give a
        // count of 2.
        Assert.False(register.AddDeviceID("device-a"));
        Assert.True(register.AddDeviceID("device-b"));

        Assert.Equal(2, register.GetUsedDeviceCount());
        Assert.True(register.ExistDeviceID("device-a"));
        Assert.False(register.ExistDeviceID("device-c"));
    }
}
