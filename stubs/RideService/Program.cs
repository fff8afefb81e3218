// Stand-in for the ride service's back end: a loopback HTTP server answering the app's REST, map and update requests, computed from the JSON files in its data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using LanvoDex;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
// Charges carry a signature and profiles a photo inside the encrypted "b" of a GET.
// An https:// address (the update's download) takes a certificate made at each start; it is
// written to the data folder as service.crt, for the device to trust.
var certRequest = new CertificateRequest("CN=127.0.0.1", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
var san = new SubjectAlternativeNameBuilder();
san.AddIpAddress(System.Net.IPAddress.Loopback);
certRequest.CertificateExtensions.Add(san.Build());
var cert = certRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
builder.WebHost.ConfigureKestrel(k => { k.Limits.MaxRequestBufferSize = null; k.Limits.MaxRequestLineSize = k.Limits.MaxRequestHeadersTotalSize = 1 << 24; k.ConfigureHttpsDefaults(h => h.ServerCertificate = cert); });
var app = builder.Build();
var s = new Store(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
File.WriteAllText(Path.Combine(s.Dir, "service.crt"), cert.ExportCertificatePem());

app.Use(async (ctx, next) => { await next(); Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path} {(ctx.RequestAborted.IsCancellationRequested ? "dropped" : ctx.Response.StatusCode)}"); });
app.MapGet("/melvavostatic/datetime/GetUnixDateTime", () => DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
app.MapGet("/downloads/GallaBex.apk", () => Results.File(Path.Combine(s.Dir, "GallaBex.apk"), "application/vnd.android.package-archive"));
// No key parameter is read, so requests that the public maps web service would refuse for lacking
// an API key are answered here.
app.MapGet("/maps/api/place/{kind}/json", (string kind, HttpRequest h) => Maps("place/" + kind, h));
app.MapGet("/maps/api/{kind}/json", (string kind, HttpRequest h) => Maps(kind, h));

var api = new Dictionary<string, Func<Req, object>>(StringComparer.OrdinalIgnoreCase)
{
    ["Login"] = r => s.Login(r, false),
    ["UpdateWorkCity"] = r => s.Login(r, true),
    ["SendVerificationWakeUpPhone"] = s.WakeUp,
    ["GetFundingInfo"] = r => s.FundingInfo(r, false),
    ["GetFundingInfoDelayed"] = r => s.FundingInfo(r, true),
    ["RequestFundingInfo"] = r => s.Fund(r, false),
    ["RequestFundingInfoDelayed"] = r => s.Fund(r, true),
    ["ValidateVoucher"] = s.ValidateVoucher,
    ["Transactions"] = s.Transactions,
    ["Charge"] = s.Charge,
    ["SendReceipt"] = s.SendReceipt,
    ["ForgotPIN"] = s.ForgotPin,
    ["UpdateDriverProfile"] = s.UpdateProfile,
};
app.MapMethods("/{name}", new[] { "GET", "POST" }, async (string name, HttpRequest h) =>
{
    if (!api.TryGetValue(name, out var f)) return Results.NotFound();
    var req = await ReadRequest(h);
    if (req == null) return Results.BadRequest("No encrypted request in b (or data, myobjectDto, body)");
    lock (s)
    {
        s.Refresh();
        var o = f(req);
        if (o == null) { h.HttpContext.Abort(); return Results.Empty; }
        return Results.Text(JsonSerializer.Serialize(o, Store.Opt), "application/json");
    }
});

await app.StartAsync();
Console.WriteLine($"RideService on {string.Join(", ", app.Urls)}, data {s.Dir}");
await app.WaitForShutdownAsync();

// The payload is the model's JSON encrypted with the app's ICE code: in the query, a form body
// or (UpdateWorkCity) the whole body, possibly as a JSON string.
static async Task<Req> ReadRequest(HttpRequest h)
{
    var keys = new[] { "b", "data", "myobjectDto" };
    string p = keys.Select(k => (string)h.Query[k]).FirstOrDefault(v => !string.IsNullOrEmpty(v));
    if (p == null)
    {
        p = (await new StreamReader(h.Body).ReadToEndAsync()).Trim();
        if (h.HasFormContentType)
        {
            var form = QueryHelpers.ParseQuery(p);
            p = keys.Select(k => (string)form.GetValueOrDefault(k)).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";
        }
        else if (p.StartsWith("\""))
            p = JsonSerializer.Deserialize<string>(p);
    }
    var json = StringUtils.Decrypt(p);
    if (string.IsNullOrEmpty(json) || json == p) return null;
    try { return JsonSerializer.Deserialize<Req>(json.Trim(), Store.Opt); } catch (JsonException) { return null; }
}

IResult Maps(string kind, HttpRequest h)
{
    string Q(string k) => h.Query[k].ToString();
    object o;
    lock (s)
        o = kind switch
        {
            "place/autocomplete" => s.Autocomplete(Q("input"), Q("location")),
            "place/details" => s.PlaceDetails(Q("placeid") + Q("place_id") + Q("reference")),
            "geocode" => s.ReverseGeocode(Q("latlng")),
            "directions" => s.Directions(Q("origin"), Q("destination")),
            _ => new { status = "INVALID_REQUEST" },
        };
    return Results.Text(JsonSerializer.Serialize(o, Store.Opt), "application/json");
}

class Req
{
    public long? DriverID, AffiliateDriverID, AffDriverID;
    public string UserID, Phone, PIN, Vehicle, WorkCity, DevicePhoneNumber, VoucherNo, TransNo, ReceiptTo,
        CardNo, CVV, Signature, ReferenceNo, BankRouting, BankAcctNo, BankHolder, VoidedCheck;
    public int CardExpMonth, CardExpYear;
    public decimal Fare, Tolls, Gratuity, MiscFee, TPFee, TotalCharge;
    public bool CurrentMonth, Swiped, StoreForward, PayDriverPayCard;
}

class FeeTier { public decimal MaxAmount, Fee; }

class Driver
{
    public long DriverID, AffiliateDriverID, AffiliateID, DeviceID;
    public string DriverName, AffiliateName, Cell, PIN, VehicleNo, AdminCode, WorkCity, BankRouting, BankAcctNo, BankHolder;
    public bool Active, DeviceFrozen, AskWorkingCity, ChargeKioskSlip, StoreForward, SelfRedemption, FundPayCardDelayed, DispatchAvailable;
    public decimal ChargeMaxAmount, ChargeMaxSwipeAmount, StartingFare, SignatureRequiredAmt, SelfRedemptionFee;
    public int FundPayCardDelayedMinusHours, UpdateDriverProfileTimer;
    public double AndroidAppVersion, MinAppVersion;
    public List<FeeTier> TPFeesList = new();
}

class Charge
{
    public long DriverID;
    public string TransNo, VoucherNo, AuthCode, CardLast4, CardHash, ReferenceNo, KioskVoucher, ReceiptPhone, ReceiptEMail;
    public DateTime Date, PaidDate;
    public double HoursAgo; // seed data only: Date = now - HoursAgo
    public decimal Fare, Tolls, Tip, MiscFee, TPFee, Amount;
    public bool Swiped, StoreForward, Paid, Test;
    [JsonIgnore] public decimal Payout => Fare + Tolls + Tip + MiscFee;
}

class Voucher { public string TransNo, CardNo; public int ExpMonth, ExpYear; public decimal MaxAmount; public bool Used; }
class PayCard { public long DriverID; public string CardNo; public decimal Balance, FundingAcctAmt, DisplayFundingMsgAt; public int LoadsPerDay, LoadsToday; public DateTime LoadDate; }
class TestCard { public string CardNo, Decline; public bool Unavailable; }
class Place { public string Id, Name, Address, City, State, Zip, Country; public double Lat, Lng; }

class Store
{
    public static readonly JsonSerializerOptions Opt = new() { IncludeFields = true, PropertyNameCaseInsensitive = true, NumberHandling = JsonNumberHandling.AllowReadingFromString, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions FileOpt = new(Opt) { WriteIndented = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault };
    public readonly string Dir;
    List<Driver> drivers; List<Charge> charges; List<Voucher> vouchers; List<PayCard> payCards; List<TestCard> testCards; List<Place> places;

    public Store(string dir)
    {
        Dir = Path.GetFullPath(dir);
        drivers = Load<Driver>("drivers"); charges = Load<Charge>("charges"); vouchers = Load<Voucher>("vouchers");
        payCards = Load<PayCard>("paycards"); testCards = Load<TestCard>("testcards"); places = Load<Place>("places");
        foreach (var c in charges.Where(c => c.Date == default)) { c.Date = DateTime.Now.AddHours(-c.HoursAgo); c.HoursAgo = 0; }
    }

    // The office edits drivers.json while the service runs (e.g. deactivates a driver): a changed
    // file is read again before the next request.
    DateTime driversStamp;
    public void Refresh()
    {
        var f = Path.Combine(Dir, "drivers.json");
        if (!File.Exists(f) || File.GetLastWriteTimeUtc(f) == driversStamp) return;
        drivers = Load<Driver>("drivers");
        driversStamp = File.GetLastWriteTimeUtc(f);
    }

    List<T> Load<T>(string name)
    {
        var f = Path.Combine(Dir, name + ".json");
        return File.Exists(f) ? JsonSerializer.Deserialize<List<T>>(File.ReadAllText(f), Opt) : new List<T>();
    }

    void Save()
    {
        foreach (var (n, o) in new (string, object)[] { ("drivers", drivers), ("charges", charges), ("vouchers", vouchers), ("paycards", payCards) })
            File.WriteAllText(Path.Combine(Dir, n + ".json"), JsonSerializer.Serialize(o, FileOpt));
    }

    static string Digits(string t) => new string((t ?? "").Where(char.IsDigit).ToArray());
    static string Last4(string t) => Digits(t).Length < 4 ? Digits(t) : Digits(t)[^4..];
    static void Send(string how, string to, string text) => Console.WriteLine($"[{how}] {to}: {text}");

    Driver ByPhone(string phone)
    {
        var p = Digits(phone);
        if (p.Length == 11 && p[0] == '1') p = p[1..];
        return p.Length == 0 ? null : drivers.FirstOrDefault(d => d.Cell == p);
    }

    // By DriverID, affiliate driver ID (plain, or the encrypted UserID the app keeps), else cell.
    Driver Find(Req r)
    {
        long aid = r.AffiliateDriverID ?? r.AffDriverID ?? 0;
        if (aid == 0 && long.TryParse(StringUtils.Decrypt(r.UserID ?? ""), out var u)) aid = u;
        return drivers.FirstOrDefault(d => r.DriverID > 0 && d.DriverID == r.DriverID || aid > 0 && d.AffiliateDriverID == aid) ?? ByPhone(r.Phone);
    }

    PayCard CardOf(Driver d) => payCards.FirstOrDefault(p => p.DriverID == d.DriverID);

    public object Login(Req r, bool workCity)
    {
        var d = ByPhone(r.Phone);
        if (d == null) return new { ErrorMsg = $"Cell number {r.Phone} is not registered." };
        if (d.PIN != r.PIN) return new { ErrorMsg = "Invalid PIN." };
        if (workCity && string.IsNullOrWhiteSpace(r.WorkCity)) return new { ErrorMsg = "Please choose a working city." };
        if (workCity) d.WorkCity = r.WorkCity.Trim();
        if (!string.IsNullOrWhiteSpace(r.Vehicle)) d.VehicleNo = r.Vehicle.Trim();
        Save();
        var card = CardOf(d);
        return new
        {
            d.DriverID, d.AffiliateDriverID, d.AffiliateID, d.AffiliateName, d.DriverName, d.VehicleNo, d.DispatchAvailable,
            TaxiPayPin = d.PIN, TaxiPayCell = d.Cell, d.Active, FraudSuspected = d.DeviceFrozen, DeviceID = d.DeviceID.ToString(),
            d.ChargeMaxAmount, d.ChargeMaxSwipeAmount, d.StartingFare, d.SignatureRequiredAmt, d.AdminCode, d.TPFeesList,
            d.ChargeKioskSlip, HasBankInfo = !string.IsNullOrEmpty(d.BankAcctNo), d.StoreForward, HasPayCard = card != null,
            AskWorkingCity = d.AskWorkingCity && string.IsNullOrEmpty(d.WorkCity), d.WorkCity,
            d.SelfRedemption, d.SelfRedemptionFee, d.FundPayCardDelayed, d.FundPayCardDelayedMinusHours,
            d.AndroidAppVersion, d.MinAppVersion, d.UpdateDriverProfileTimer,
        };
    }

    public object WakeUp(Req r)
    {
        var d = Find(r);
        if (d == null) return new { Success = false, ErrorMsg = "Driver not found." };
        Send("sms", string.IsNullOrEmpty(r.DevicePhoneNumber) ? d.Cell : r.DevicePhoneNumber, $"Driver {d.DriverID} asked to work in {r.WorkCity}; the office will call to confirm.");
        return new { Success = true };
    }

    public object ForgotPin(Req r)
    {
        var d = ByPhone(r.Phone);
        if (d == null) return new { Success = false, ErrorMsg = $"Cell number {r.Phone} is not registered." };
        Send("sms", d.Cell, $"Your PIN is {d.PIN}");
        return new { Success = true };
    }

    // Funding pays the driver's unpaid vouchers to the pay card; delayed funding only those older
    // than FundPayCardDelayedMinusHours, without the per-voucher same-day fee.
    (Driver, PayCard, List<Charge>, string) Funding(Req r, bool delayed)
    {
        var d = Find(r);
        var card = d == null ? null : CardOf(d);
        var err = d == null ? "Driver not found." : card == null ? "No pay card on file." : !d.SelfRedemption ? "Self-redemption is not enabled for this driver."
            : delayed && !d.FundPayCardDelayed ? "Delayed funding is not enabled for this driver." : null;
        var v = err != null ? new List<Charge>() : charges.Where(c => c.DriverID == d.DriverID && !c.Paid && !c.Test
            && c.Date <= DateTime.Now.AddHours(delayed ? -d.FundPayCardDelayedMinusHours : 0)).ToList();
        if (err == null && v.Count == 0)
            err = delayed ? $"No vouchers older than {d.FundPayCardDelayedMinusHours} hours are waiting for payment." : "No vouchers are waiting for payment.";
        return (d, card, v, err);
    }

    static int LoadsLeft(PayCard c) => c == null ? 0 : Math.Max(0, c.LoadsPerDay - (c.LoadDate.Date == DateTime.Today ? c.LoadsToday : 0));

    public object FundingInfo(Req r, bool delayed)
    {
        var (_, card, v, err) = Funding(r, delayed);
        return new
        {
            ErrorMessage = err, DelayedFunding = delayed, PayCardLoadsAvailable = LoadsLeft(card), VouchersAvailableForPayment = v.Count,
            TotalVoucherPayout = v.Sum(c => c.Payout), FundingAcctAmt = card?.FundingAcctAmt ?? 0, DisplayFundingMsgAt = card?.DisplayFundingMsgAt ?? 0,
        };
    }

    public object Fund(Req r, bool delayed)
    {
        var (d, card, v, err) = Funding(r, delayed);
        decimal gross = v.Sum(c => c.Payout), net = gross - (delayed ? 0 : v.Count * (d?.SelfRedemptionFee ?? 0));
        err ??= LoadsLeft(card) == 0 ? "No pay card loads are left today." : net <= 0 ? "The vouchers do not cover the card fee."
            : card.FundingAcctAmt < net ? "The funding account cannot cover this payment; please call the office." : null;
        if (err != null) return new { ReturnCode = "1", ReturnMessage = err };
        if (card.LoadDate.Date != DateTime.Today) { card.LoadDate = DateTime.Today; card.LoadsToday = 0; }
        card.LoadsToday++;
        card.FundingAcctAmt -= net;
        card.Balance += net;
        v.ForEach(c => { c.Paid = true; c.PaidDate = DateTime.Now; });
        Save();
        var msg = $"{net:$0.00} for {v.Count} voucher(s) was loaded to your pay card ending {Last4(card.CardNo)}. Balance {card.Balance:$0.00}.";
        Send("sms", d.Cell, msg);
        return new { ReturnCode = "0", ReturnMessage = msg, FromCardBalance = card.FundingAcctAmt.ToString("0.00"), ToCardBalance = card.Balance.ToString("0.00") };
    }

    public object ValidateVoucher(Req r)
    {
        var v = vouchers.FirstOrDefault(x => x.TransNo == r.VoucherNo);
        var err = v == null ? $"Transaction {r.VoucherNo} was not found." : v.Used ? "This voucher has already been redeemed."
            : Last4(v.CardNo) != Last4(r.CardNo) ? "The card's last four digits do not match this transaction." : null;
        return new { ErrorMsg = err, Valid = err == null, r.VoucherNo, v?.TransNo };
    }

    public object Transactions(Req r)
    {
        var d = Find(r);
        if (d == null) return new { ErrorMsg = "Driver not found." };
        var m = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(r.CurrentMonth ? 0 : -1);
        var list = charges.Where(c => c.DriverID == d.DriverID && !c.Test && c.Date >= m && c.Date < m.AddMonths(1)).OrderBy(c => c.Date).ToList();
        // Unpaid vouchers not yet old enough for delayed funding are pending.
        var pendingFrom = d.FundPayCardDelayed ? DateTime.Now.AddHours(-d.FundPayCardDelayedMinusHours) : DateTime.MaxValue;
        string J(Func<Charge, bool> w) => string.Join("|", list.Where(w).Select(c => $"{c.VoucherNo},${c.Payout:0.00},{c.Date:MM/dd HH:mm}"));
        return new
        {
            PaidTrans = J(c => c.Paid), Trans = J(c => !c.Paid && c.Date <= pendingFrom), PendingTrans = J(c => !c.Paid && c.Date > pendingFrom),
            UnPaidSwipe = J(c => !c.Paid && c.Swiped), UnPaidManual = J(c => !c.Paid && !c.Swiped), MasterVoucher = "", IsMasterVoucher = false,
        };
    }

    static bool Luhn(string n) => n.Length >= 13 && n.Length <= 19 && n.Reverse().Select((ch, i) => (ch - '0') * (i % 2 + 1)).Sum(v => v > 9 ? v - 9 : v) % 10 == 0;
    // The fee of the first tier the amount does not exceed, else of the last tier; none without tiers.
    static decimal FeeFor(Driver d, decimal amount)
    {
        var tiers = d.TPFeesList.OrderBy(t => t.MaxAmount).ToList();
        return (tiers.FirstOrDefault(t => amount <= t.MaxAmount) ?? tiers.LastOrDefault())?.Fee ?? 0;
    }
    static string Hash(string t) => Convert.ToHexString(SHA256.HashData(Encoding.ASCII.GetBytes(t)))[..16];

    public object Charge(Req r)
    {
        var d = Find(r);
        // A store-and-forward charge sent again (same reference) gets the answer it got before.
        var again = r.StoreForward && !string.IsNullOrEmpty(r.ReferenceNo) ? charges.FirstOrDefault(c => c.ReferenceNo == r.ReferenceNo) : null;
        if (again != null) return Approved(again);
        var kiosk = string.IsNullOrEmpty(r.VoucherNo) ? null : vouchers.FirstOrDefault(v => v.TransNo == r.VoucherNo);
        string card = kiosk?.CardNo ?? Digits(r.CardNo);
        int mm = kiosk?.ExpMonth ?? r.CardExpMonth, yy = kiosk?.ExpYear ?? r.CardExpYear;
        if (yy < 100) yy += 2000;
        decimal parts = r.Fare + r.Tolls + r.Gratuity + r.MiscFee, fee = d == null ? 0 : FeeFor(d, parts);
        decimal limit = kiosk?.MaxAmount ?? (r.Swiped ? d?.ChargeMaxSwipeAmount : d?.ChargeMaxAmount) ?? 0;
        var test = testCards.FirstOrDefault(t => t.CardNo == card);
        var err = d == null ? "Driver not found."
            : !d.Active || d.DeviceFrozen ? "The driver's account is not active."
            : r.StoreForward && !d.StoreForward ? "Store and forward is not allowed for this driver."
            : !string.IsNullOrEmpty(r.VoucherNo) && kiosk == null ? $"Voucher {r.VoucherNo} was not found."
            : kiosk != null && kiosk.Used ? "This voucher has already been redeemed."
            : kiosk != null && Last4(kiosk.CardNo) != Last4(r.CardNo) ? "The card does not match the voucher."
            : r.Fare <= 0 ? "There is no fare to charge."
            : r.TPFee != fee ? $"The service fee for {parts:$0.00} is {fee:$0.00}."
            : r.TotalCharge != parts + r.TPFee ? "The total does not add up."
            : r.TotalCharge > limit ? $"The amount is over the limit of {limit:$0.00}."
            : !Luhn(card) ? "Invalid card number."
            : mm < 1 || mm > 12 || yy > 2099 ? "Invalid expiration date."
            : new DateTime(yy, mm, 1).AddMonths(1) <= DateTime.Today ? "The card has expired."
            : kiosk == null && !r.Swiped && !(r.CVV?.Length is 3 or 4 && r.CVV.All(char.IsDigit)) ? "Invalid CVV."
            : kiosk == null && d.SignatureRequiredAmt > 0 && r.TotalCharge >= d.SignatureRequiredAmt && string.IsNullOrEmpty(r.Signature) ? "A signature is required."
            : test?.Decline;
        if (err != null) return new { Approved = false, ErrorMsg = err };
        if (test?.Unavailable == true) return null; // the processor is down: the connection is dropped

        int seq = charges.Count + 1;
        var ch = new Charge
        {
            DriverID = d.DriverID, TransNo = $"{DateTime.Now:yyMMdd}{seq:D5}", VoucherNo = (700000 + seq).ToString(),
            AuthCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(), CardLast4 = Last4(card), CardHash = Hash(card),
            ReferenceNo = r.ReferenceNo, KioskVoucher = kiosk?.TransNo, Date = DateTime.Now, Fare = r.Fare, Tolls = r.Tolls, Tip = r.Gratuity,
            MiscFee = r.MiscFee, TPFee = r.TPFee, Amount = r.TotalCharge, Swiped = r.Swiped, StoreForward = r.StoreForward, Test = test != null,
        };
        charges.Add(ch);
        if (kiosk != null) kiosk.Used = true;
        var pc = CardOf(d);
        if (r.PayDriverPayCard && pc != null && !ch.Test)
        {
            ch.Paid = true; ch.PaidDate = ch.Date; pc.Balance += ch.Payout; pc.FundingAcctAmt -= ch.Payout;
            Send("sms", d.Cell, $"{ch.Payout:$0.00} for voucher {ch.VoucherNo} was loaded to your pay card ending {Last4(pc.CardNo)}. Balance {pc.Balance:$0.00}.");
        }
        if (!string.IsNullOrEmpty(r.Signature))
        {
            Directory.CreateDirectory(Path.Combine(Dir, "signatures"));
            try { File.WriteAllBytes(Path.Combine(Dir, "signatures", ch.VoucherNo + ".png"), Convert.FromBase64String(r.Signature)); } catch (FormatException) { }
        }
        Save();
        return Approved(ch);
    }

    // The receipt goes where this card's last receipt went, unless the driver changes it.
    object Approved(Charge c) => new
    {
        Approved = true, c.TransNo, c.VoucherNo, c.AuthCode, c.Amount, c.Fare, c.Tolls, c.Tip, c.MiscFee, c.TPFee, IsTestCard = c.Test, c.StoreForward,
        CardNo = c.CardLast4, TransDate = c.Date,
        SendReceiptToPhone = charges.LastOrDefault(x => x.CardHash == c.CardHash && x.ReceiptPhone != null)?.ReceiptPhone,
        SendReceiptToEMail = charges.LastOrDefault(x => x.CardHash == c.CardHash && x.ReceiptEMail != null)?.ReceiptEMail,
    };

    public object SendReceipt(Req r)
    {
        var c = string.IsNullOrEmpty(r.TransNo) ? null : charges.LastOrDefault(x => (x.VoucherNo == r.TransNo || x.TransNo == r.TransNo) && (r.DriverID is null or 0 || x.DriverID == r.DriverID));
        var to = (r.ReceiptTo ?? "").Trim();
        bool mail = to.Contains('@');
        var err = c == null ? $"Transaction {r.TransNo} was not found." : mail ? (StringUtils.IsEmail(to) ? null : "Invalid e-mail address.")
            : Digits(to).Length != 10 ? "Invalid phone number." : null;
        if (err != null) return new { Success = false, ErrorMsg = err };
        if (mail) c.ReceiptEMail = to; else c.ReceiptPhone = to = Digits(to);
        Save();
        Send(mail ? "email" : "sms", to, $"Receipt {c.VoucherNo} {c.Date:MM/dd/yyyy HH:mm}: fare {c.Fare:$0.00}, tolls {c.Tolls:$0.00}, tip {c.Tip:$0.00}, fee {c.TPFee:$0.00}, total {c.Amount:$0.00}, card ending {c.CardLast4}, auth {c.AuthCode}");
        return new { Success = true };
    }

    static bool RoutingOk(string n) => n.Length == 9 && (3 * (n[0] + n[3] + n[6] - 3 * '0') + 7 * (n[1] + n[4] + n[7] - 3 * '0') + (n[2] + n[5] + n[8] - 3 * '0')) % 10 == 0;

    public object UpdateProfile(Req r)
    {
        var d = Find(r);
        string rt = Digits(r.BankRouting), acct = Digits(r.BankAcctNo);
        byte[] img = null;
        try { img = Convert.FromBase64String(r.VoidedCheck ?? ""); } catch (FormatException) { }
        var err = d == null ? "Driver not found." : !RoutingOk(rt) ? "Invalid bank routing number." : acct.Length < 4 || acct.Length > 17 ? "Invalid bank account number."
            : string.IsNullOrWhiteSpace(r.BankHolder) ? "The account holder's name is missing." : img == null || img.Length == 0 ? "The voided check picture is missing or unreadable." : null;
        if (err != null) return new { Success = false, ErrorMsg = err };
        (d.BankRouting, d.BankAcctNo, d.BankHolder) = (rt, acct, r.BankHolder.Trim());
        Directory.CreateDirectory(Path.Combine(Dir, "checks"));
        File.WriteAllBytes(Path.Combine(Dir, "checks", d.DriverID + ".png"), img);
        Save();
        return new { Success = true };
    }

    // Maps, in the public maps web service's JSON shapes, from places.json.
    static double Meters(double la1, double lo1, double la2, double lo2)
    {
        static double R(double x) => x * Math.PI / 180;
        double a = Math.Pow(Math.Sin(R(la2 - la1) / 2), 2) + Math.Cos(R(la1)) * Math.Cos(R(la2)) * Math.Pow(Math.Sin(R(lo2 - lo1) / 2), 2);
        return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
    }

    static (double, double)? LatLng(string t)
    {
        var p = (t ?? "").Split(',');
        return p.Length == 2 && double.TryParse(p[0], CultureInfo.InvariantCulture, out var a) && double.TryParse(p[1], CultureInfo.InvariantCulture, out var b) ? (a, b) : null;
    }

    IEnumerable<Place> Nearest(double lat, double lng) => places.OrderBy(p => Meters(lat, lng, p.Lat, p.Lng));
    static string Formatted(Place p) => $"{p.Address}, {p.City}, {p.State} {p.Zip}, {p.Country}";
    static object Loc(double lat, double lng) => new { lat, lng };

    static object Components(Place p)
    {
        var a = p.Address.Split(' ', 2);
        var num = a.Length == 2 && a[0].All(char.IsDigit);
        var l = new List<object>();
        void Add(string v, string type) { if (!string.IsNullOrEmpty(v)) l.Add(new { long_name = v, short_name = v, types = new[] { type } }); }
        Add(num ? a[0] : null, "street_number"); Add(num ? a[1] : p.Address, "route"); Add(p.City, "locality");
        Add(p.State, "administrative_area_level_1"); Add(p.Country, "country"); Add(p.Zip, "postal_code");
        return l;
    }

    object PlaceResult(Place p) => new { place_id = p.Id, name = p.Name, formatted_address = Formatted(p), address_components = Components(p), geometry = new { location = Loc(p.Lat, p.Lng) } };

    /// <summary>
    /// Unlike the public service, a place matches when every word of input occurs anywhere in its
    /// name, address or city. Predictions carry no matched_substrings, structured_formatting or
    /// types fields.
    /// </summary>
    public object Autocomplete(string input, string location)
    {
        var words = (input ?? "").ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        var hits = places.Where(p => words.Length > 0 && words.All(w => $"{p.Name} {p.Address} {p.City}".ToLowerInvariant().Contains(w)));
        if (LatLng(location) is (double lat, double lng)) hits = hits.OrderBy(p => Meters(lat, lng, p.Lat, p.Lng));
        var predictions = hits.Take(5).Select(p =>
        {
            var parts = new[] { p.Name, p.Address, p.City, p.State, p.Country };
            int at = 0;
            var terms = parts.Select(v => { var t = new { offset = at, value = v }; at += v.Length + 2; return t; }).ToList();
            return new { description = string.Join(", ", parts), place_id = p.Id, reference = p.Id, terms };
        }).ToList();
        return new { predictions, status = predictions.Count > 0 ? "OK" : "ZERO_RESULTS" };
    }

    public object PlaceDetails(string id)
    {
        var p = places.FirstOrDefault(x => x.Id == id);
        return p == null ? new { status = "NOT_FOUND" } : new { result = PlaceResult(p), status = "OK" };
    }

    /// <summary>
    /// Only reverse geocoding is served: a request with address instead of latlng, which the public
    /// service geocodes forward, gets INVALID_REQUEST here. Results are the three nearest entries
    /// of places.json, however far away, rather than addresses at the point itself.
    /// </summary>
    public object ReverseGeocode(string latlng)
    {
        if (LatLng(latlng) is not (double lat, double lng)) return new { results = new object[0], status = "INVALID_REQUEST" };
        var results = Nearest(lat, lng).Take(3).Select(PlaceResult).ToList();
        return new { results, status = results.Count > 0 ? "OK" : "ZERO_RESULTS" };
    }

    // Straight-line distance at an average 25 mph, in two steps: head toward, arrive at.
    public object Directions(string origin, string destination)
    {
        // Origin and destination must both be "lat,lng". Addresses and place IDs, which the public
        // service also accepts, give INVALID_REQUEST here.
        if (LatLng(origin) is not (double la1, double lo1) || LatLng(destination) is not (double la2, double lo2))
            return new { routes = new object[0], status = "INVALID_REQUEST" };
        double m = Meters(la1, lo1, la2, lo2), miles = m / 1609.344;
        int secs = (int)Math.Round(miles / 25 * 3600), mins = Math.Max(1, (int)Math.Round(secs / 60.0));
        var dist = new { text = miles < 0.1 ? $"{Math.Round(m * 3.28084)} ft" : $"{miles:0.0} mi", value = (int)Math.Round(m) };
        var dur = new { text = mins >= 60 ? $"{mins / 60} hour {mins % 60} mins" : mins == 1 ? "1 min" : $"{mins} mins", value = secs };
        string Name(double la, double lo) => Nearest(la, lo).FirstOrDefault(x => Meters(la, lo, x.Lat, x.Lng) < 250) is Place p ? p.Name : $"{la:0.0000},{lo:0.0000}";
        string Addr(double la, double lo) => Nearest(la, lo).FirstOrDefault() is Place p ? Formatted(p) : $"{la:0.0000},{lo:0.0000}";
        var steps = new[]
        {
            new { html_instructions = $"Head toward <b>{Name(la2, lo2)}</b>", distance = dist, duration = dur, start_location = Loc(la1, lo1), end_location = Loc(la2, lo2) },
            new { html_instructions = $"Arrive at <b>{Name(la2, lo2)}</b>", distance = new { text = "0 ft", value = 0 }, duration = new { text = "1 min", value = 0 }, start_location = Loc(la2, lo2), end_location = Loc(la2, lo2) },
        };
        var leg = new { distance = dist, duration = dur, start_address = Addr(la1, lo1), end_address = Addr(la2, lo2), start_location = Loc(la1, lo1), end_location = Loc(la2, lo2), steps };
        return new { routes = new[] { new { legs = new[] { leg } } }, status = "OK" };
    }
}
