// Small working replacement of the shop's web API that DrariVia's pages post to
// (StaticVariable.AddressApi + "<Name>"): ASP.NET Core on 127.0.0.1, JSON POSTs under /api/ (AboutUs
// is a GET), each doing its work on the Store seeded from seed.json. A refused request answers 400
// with {"Message": "..."} in Persian. Also serves the payment page the app opens
// (addressSite + "payment/?pkey=N") and the pictures the seed names.
// Tests: var app = ShopApi.Build("http://127.0.0.1:5091"); await app.StartAsync();
//        var store = app.Services.GetRequiredService<Store>(); ... await app.StopAsync();
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Unicode;

namespace DrariVia.Api;

public class Refusal(string message) : Exception(message);

/// <summary>A request's fields, by name in any case; missing ones read as 0, "" or false.</summary>
public class Req(JsonObject body)
{
    public string S(string name) => body[name]?.ToString() ?? "";
    public double D(string name) => double.TryParse(S(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 0;
    public int I(string name) => (int)D(name);
    public bool B(string name) => S(name).Equals("true", StringComparison.OrdinalIgnoreCase);
    public List<Req> A(string name) => (body[name] as JsonArray ?? new JsonArray()).Select(n => new Req(n.AsObject())).ToList();
}

public static class ShopApi
{
    static readonly JsonSerializerOptions json = new() { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
    static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGPQqzUCAAG6AN7Eir+IAAAAAElFTkSuQmCC");
    static readonly string[] day_names = ["یکشنبه", "دوشنبه", "سه شنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه"];

    static Refusal No(string message) => new(message);

    /// <summary>The server on url with fresh seed data; the Store is in app.Services.</summary>
    public static WebApplication Build(string url)
    {
        // No config file watching, so a test may start and stop it many times.
        var builder = WebApplication.CreateBuilder(["--hostBuilder:reloadConfigOnChange=false"]);
        builder.WebHost.UseUrls(url);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var store = Store.Load(url.TrimEnd('/') + "/");
        builder.Services.AddSingleton(store);
        var app = builder.Build();

        void Map(string name, Func<Req, object> work, string method = "POST") => app.MapMethods("/api/" + name, [method], async (HttpRequest http) =>
        {
            var req = new Req(method == "GET" ? new JsonObject() : (await JsonNode.ParseAsync(http.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true })).AsObject());
            lock (store)
            {
                try
                {
                    var reply = work(req);
                    return reply is string text ? Results.Text(text) : Results.Text(JsonSerializer.Serialize(reply, json), "application/json");
                }
                catch (Refusal e)
                {
                    return Results.Text(JsonSerializer.Serialize(new { e.Message }, json), "application/json", statusCode: 400);
                }
            }
        });

        Customer Cust(int pk) => store.customers.FirstOrDefault(c => c.pkey == pk);
        Product Prod(int pk) => store.products.FirstOrDefault(p => p.pkey == pk) ?? throw No("کالا یافت نشد");
        Basket Bask(Product p, int pk) => p.list_product_basket.FirstOrDefault(b => b.pk_product_basket == pk) ?? throw No("سبد کالا یافت نشد");
        Child Kid(Product p, int pk_basket, double amount) => new() { pk_product_basket = pk_basket, name_product_child = p.name_product, name_product_basket_child = Bask(p, pk_basket).name_basket, sales_amount_child = amount };
        int Col(int pk) => store.collections.Any(c => c.pkey == pk) ? pk : throw No("فروشگاه یافت نشد");
        int Next(IEnumerable<int> keys) => keys.DefaultIfEmpty(0).Max() + 1;
        int NextLine() => Next(store.basket.Concat(store.orders.SelectMany(o => o.lines)).Select(l => l.pkey));
        Line Own(int pk_customer, int pk_product) => store.basket.FirstOrDefault(l => l.pk_customer == pk_customer && l.pk_product == pk_product && !l.is_complimentary);
        void Drop(Line line) => store.basket.RemoveAll(l => l == line || l.is_complimentary && l.pk_parent_complimentary == line.pkey);
        IEnumerable<DateTime> Days() => Enumerable.Range(1, store.schedule.days).Select(i => DateTime.Today.AddDays(i));
        string CityState(int pk_city)
        {
            var city = store.states_cities.FirstOrDefault(c => c.pkey == pk_city);
            return store.states_cities.FirstOrDefault(s => s.pkey == city?.pk_state)?.name_city_state + " - " + city?.name_city_state;
        }
        void Profile(Customer c, Req r)
        {
            c.name_customer = r.S("name_customer");
            c.family_customer = r.S("family_customer");
            c.phone = r.S("phone");
            c.area_code = r.S("area_code");
            c.brithDay = r.S("brithDay");
            c.wedding_day = r.S("wedding_day");
            c.is_man = r.B("is_man");
            c.is_married = r.B("is_married");
        }

        Map("HomePageCollection", r =>
        {
            Col(r.I("pk_collection"));
            var c = Cust(r.I("pk_customer"));
            var lines = store.basket.Where(l => l.pk_customer == c?.pkey).ToList();
            return new
            {
                count_sales_factor = lines.Count,
                sum_sales_factor = lines.Sum(l => l.sum_price),
                is_register = c?.is_register ?? false,
                is_active = c?.is_active ?? true,
                mobile = c?.mobile ?? "",
                nameFamily_customer = c?.NameFamily() ?? "",
                list_page_home_collection = store.sections,
            };
        });

        Map("ProductGroup", r => store.collections.Any(c => c.pk_collection_parent == r.I("Pkey")) ? store.groups : throw No("گروه های کالا یافت نشد"));

        Map("SearchProduct", r =>
        {
            Col(r.I("pk_collection"));
            int group = r.I("pk_group"), set = r.I("pk_set");
            var name = r.S("name_product");
            return store.products.Where(p => (group == 0 || p.pk_group == group) && (set == 0 || p.list_set.Contains(set)) && p.name_product.Contains(name))
                .Select(p => new
                {
                    p.pkey, p.name_product, p.barcode, p.address_pic, p.sales_price1, p.sales_price2, p.sales_discount_percent,
                    has_inventory = p.inventory > 0,
                    has_complimentary = p.list_product_complimentary.Count > 0,
                    comment = p.Offer(),
                });
        });

        Map("Product", r =>
        {
            Col(r.I("Pkey"));
            var p = Prod(r.I("Pkey2"));
            var line = Own(r.I("Pkey3"), p.pkey);
            return new
            {
                p.name_product, p.inventory, p.is_weight, p.max_order, p.sales_discount_percent, p.sales_price1, p.sales_price2, p.step_order,
                sales_factor_amount = line?.sales_amount ?? 0,
                list_product_basket = p.list_product_basket.Select(b => new
                {
                    b.pk_product_basket, b.name_basket, b.inventory,
                    sales_factor_amount = line?.list_sales_factor_detail_child.Where(k => k.pk_product_basket == b.pk_product_basket).Sum(k => k.sales_amount_child) ?? 0,
                }),
                p.list_product_complimentary, p.list_product_description, p.list_product_pic,
            };
        });

        Map("SalesFactorDetailAdd", r =>
        {
            var collection = Col(r.I("pk_collection"));
            var p = Prod(r.I("pk_product"));
            var amount = r.D("sales_amount");
            var kids = r.A("list_sales_factor_detail_child");
            if (amount > p.inventory || kids.Any(k => k.D("sales_amount") > Bask(p, k.I("pk_product_basket")).inventory))
                throw No("موجودی کالا کافی نیست");
            var c = Cust(r.I("pk_customer"));
            if (c == null)
                store.customers.Add(c = new Customer { pkey = Next(store.customers.Select(x => x.pkey)), is_active = true });
            // The product's line is added, or replaced in place with its gift line dropped.
            var line = Own(c.pkey, p.pkey);
            if (line == null)
                store.basket.Add(line = new Line { pkey = NextLine(), pk_customer = c.pkey, pk_collection = collection, pk_product = p.pkey, name_product = p.name_product });
            else
                store.basket.RemoveAll(l => l.is_complimentary && l.pk_parent_complimentary == line.pkey);
            line.sales_amount = amount;
            line.sales_price1 = r.D("sales_price1");
            line.sales_price2 = r.D("sales_price2");
            line.sum_price = amount * line.sales_price2;
            line.has_basket = p.list_product_basket.Count > 0;
            line.list_sales_factor_detail_child = kids.Select(k => Kid(p, k.I("pk_product_basket"), k.D("sales_amount"))).ToList();
            // A gift product (discount_type 4) comes as its own free line; without one, the amount is a cash gift (type 3).
            var gift_amount = r.D("sales_amount_complimentary");
            line.cash_complimentary = r.I("pk_product_complimentary") == 0 ? gift_amount : 0;
            if (r.I("pk_product_complimentary") != 0)
            {
                var gift = Prod(r.I("pk_product_complimentary"));
                var gift_basket = r.I("pk_product_basket_complimentary");
                store.basket.Add(new Line
                {
                    pkey = NextLine(), pk_customer = c.pkey, pk_collection = collection, pk_product = gift.pkey, name_product = gift.name_product,
                    sales_amount = gift_amount, sales_price1 = gift.sales_price1, is_complimentary = true, pk_parent_complimentary = line.pkey,
                    has_basket = gift_basket != 0,
                    list_sales_factor_detail_child = gift_basket == 0 ? new() : [Kid(gift, gift_basket, gift_amount)],
                });
            }
            return new { pk_customer = c.pkey };
        });

        Map("SalesFactorDetailOrder", r =>
        {
            var collection = Col(r.I("Pkey"));
            return store.basket.Where(l => l.pk_customer == r.I("Pkey2") && l.pk_collection == collection);
        });

        Map("SalesFactorDetailDelete", r =>
        {
            Drop(store.basket.FirstOrDefault(l => l.pkey == r.I("Pkey") && !l.is_complimentary) ?? throw No("سفارش یافت نشد"));
            return new { pkey = r.I("Pkey") };
        });

        Map("LogIn", r =>
        {
            var c = store.customers.FirstOrDefault(x => x.is_register && x.mobile == r.S("Mobile") && x.password == r.S("Pass"))
                ?? throw No("شماره همراه یا رمز عبور اشتباه است");
            // The guest's basket follows, its lines taking the place of the customer's lines of the same products.
            if (Cust(r.I("pk_customer_old")) is { is_register: false } guest)
            {
                var moved = store.basket.Where(l => l.pk_customer == guest.pkey).ToList();
                foreach (var l in moved.Where(l => !l.is_complimentary))
                    if (Own(c.pkey, l.pk_product) is { } same)
                        Drop(same);
                moved.ForEach(l => l.pk_customer = c.pkey);
            }
            return new { pk_customer = c.pkey };
        });

        Map("CustomerConfirmation", r =>
        {
            var mobile = r.S("mobile");
            var registered = store.customers.Any(c => c.is_register && c.mobile == mobile);
            if (r.I("type_input") == 0)
            {
                if (registered)
                    throw No("این شماره همراه قبلا ثبت نام شده است");
                var c = new Customer { mobile = mobile, password = r.S("password"), is_register = true, is_active = true };
                Profile(c, r);
                store.sign_ups[mobile] = c;
            }
            else if (!registered)
                throw No("این شماره همراه ثبت نام نشده است");
            store.SendCode(mobile);
            return new { mobile };
        });

        Map("CustomerRegister", r =>
        {
            var mobile = r.S("mobile");
            if (!store.sign_ups.TryGetValue(mobile, out var c) || store.codes.GetValueOrDefault(mobile) != r.S("code_confirmation"))
                throw No("کد تایید اشتباه است");
            c.pkey = Next(store.customers.Select(x => x.pkey));
            store.customers.Add(c);
            store.sign_ups.Remove(mobile);
            store.codes.Remove(mobile);
            return new { pk_customer = c.pkey };
        });

        Map("ChangePasswordConfirmation", r =>
        {
            var mobile = r.S("mobile");
            if (store.codes.GetValueOrDefault(mobile) != r.S("code_confirmation"))
                throw No("کد تایید اشتباه است");
            store.codes.Remove(mobile);
            store.resets.Add(mobile);
            return new { mobile };
        });

        Map("ChangePassword", r =>
        {
            Customer c;
            if (r.I("pk_customer") == -1)
            {
                var mobile = r.S("Mobile");
                c = store.resets.Remove(mobile) ? store.customers.FirstOrDefault(x => x.is_register && x.mobile == mobile) : null;
                if (c == null)
                    throw No("تغییر رمز عبور برای این شماره همراه مجاز نیست");
            }
            else
            {
                c = Cust(r.I("pk_customer"));
                if (c == null || c.password != r.S("Pass_old"))
                    throw No("رمز عبور فعلی اشتباه است");
            }
            c.password = r.S("Pass_new");
            return new { pk_customer = c.pkey };
        });

        Map("CustomerInformation", r =>
        {
            var c = Cust(r.I("Pkey")) ?? throw No("مشتری یافت نشد");
            return new { c.name_customer, c.family_customer, c.mobile, c.phone, c.area_code, c.brithDay, c.wedding_day, c.is_man, c.is_married };
        });

        Map("CustomerUpdate", r =>
        {
            var c = Cust(r.I("pkey")) ?? throw No("مشتری یافت نشد");
            Profile(c, r);
            return new { pk_customer = c.pkey };
        });

        Map("CustomerAddressFillAdd", r =>
        {
            var c = Cust(r.I("Pkey")) ?? throw No("مشتری یافت نشد");
            return new { list_city_state = store.states_cities, nameFamily = c.NameFamily(), c.mobile, c.area_code, c.phone };
        });

        Map("CustomerAddressAddUpdate", r =>
        {
            var c = Cust(r.I("pk_customer")) ?? throw No("مشتری یافت نشد");
            var a = r.I("pkey") == 0 ? new Address { pkey = Next(store.addresses.Select(x => x.pkey)), pk_customer = c.pkey }
                : store.addresses.FirstOrDefault(x => x.pkey == r.I("pkey") && x.pk_customer == c.pkey) ?? throw No("آدرس یافت نشد");
            if (r.I("pkey") == 0)
                store.addresses.Add(a);
            a.transferee = r.S("transferee");
            a.mobile = r.S("mobile");
            a.phone = r.S("phone");
            a.area_code = r.S("area_code");
            a.pk_city_state = r.I("pk_city_state");
            a.postal_code = r.S("postal_code");
            a.address = r.S("address");
            return new { a.pkey };
        });

        Map("CustomerAddressList", r =>
        {
            var list = store.addresses.Where(a => a.pk_customer == r.I("Pkey")).ToList();
            list.ForEach(a => a.name_compelet_city_state = CityState(a.pk_city_state));
            return list;
        });

        Map("CustomerAddressDelete", r => store.addresses.RemoveAll(a => a.pkey == r.I("Pkey")) == 0 ? throw No("آدرس یافت نشد") : new { pkey = r.I("Pkey") });

        Map("Schedule", r =>
        {
            Col(r.I("Pkey"));
            return new
            {
                store.schedule.type_payment,
                list_schedule = Days().Select(d => new
                {
                    date_schedule = Store.Persian(d),
                    name_day = day_names[(int)d.DayOfWeek],
                    number_day = ((int)d.DayOfWeek + 1) % 7 + 1,
                    store.schedule.list_scheduleTime,
                }),
            };
        });

        Map("CompleteOrder", r =>
        {
            var c = Cust(r.I("pk_customer"));
            if (c is not { is_active: true })
                throw No("حساب کاربری شما غیرفعال شده است");
            var collection = Col(r.I("pk_collection"));
            var lines = store.basket.Where(l => l.pk_customer == c.pkey && l.pk_collection == collection).ToList();
            if (lines.Count == 0)
                throw No("سبد خرید شما خالی است");
            var a = store.addresses.FirstOrDefault(x => x.pkey == r.I("pk_customer_address") && x.pk_customer == c.pkey) ?? throw No("آدرس انتخاب شده یافت نشد");
            var time = store.schedule.list_scheduleTime.FirstOrDefault(t => t.pk_schedule == r.I("pk_schedule"));
            if (time == null || !Days().Select(Store.Persian).Contains(r.S("date_delivery")))
                throw No("زمان تحویل انتخاب شده معتبر نیست");
            var order = new Order
            {
                pkey = Next(store.orders.Select(o => o.pkey)), pk_customer = c.pkey, pk_collection = collection,
                sales_factor_number = Next(store.orders.Select(o => o.sales_factor_number)),
                date_sales_factor = Store.Persian(DateTime.Today), date_delivery = r.S("date_delivery"), time_schedule = time.time_schedule,
                status_code = 1, status_name = "ثبت سفارش",
                payment_type = r.I("payment_type"), payment_name = r.I("payment_type") == 1 ? "پرداخت در محل" : "پرداخت اینترنتی",
                mobile = a.mobile, name_transferee = a.transferee, address = CityState(a.pk_city_state) + " - " + a.address,
                postal_code = a.postal_code, tell = a.area_code + "-" + a.phone,
                sum_price = lines.Sum(l => l.sum_price),
                sum_price_discount = lines.Sum(l => l.sales_price1 * l.sales_amount - l.sum_price + l.cash_complimentary),
                lines = lines,
            };
            store.orders.Add(order);
            store.basket.RemoveAll(lines.Contains);
            return order.pkey.ToString();
        });

        Map("CheckPayment", r => (store.orders.FirstOrDefault(o => o.pkey == r.I("Pkey")) ?? throw No("فاکتور یافت نشد")).is_paid ? "true" : "false");

        Map("SalesFactor", r => store.orders.Where(o => o.pk_customer == r.I("Pkey")).GroupBy(o => o.pk_collection).Select(g =>
        {
            var by = g.ToLookup(o => o.status_code);
            return new
            {
                pk_collection = g.Key,
                store.collections.FirstOrDefault(c => c.pkey == g.Key)?.name_collection,
                count_sales_factor = by[0].Count(), sum_sales_factor = by[0].Sum(o => o.sum_price),
                count_sales_factor_order = by[1].Count(), sum_sales_factor_order = by[1].Sum(o => o.sum_price),
                count_sales_factor_send_order = by[2].Count(), sum_sales_factor_send_order = by[2].Sum(o => o.sum_price),
                count_sales_factor_order_delivery = by[3].Count(), sum_sales_factor_order_delivery = by[3].Sum(o => o.sum_price),
                count_sales_factor_order_cancellation = by[4].Count(), sum_sales_factor_order_cancellation = by[4].Sum(o => o.sum_price),
                list_sales_factor = g.OrderByDescending(o => o.pkey),
            };
        }));

        Map("SalesFactorDetail", r => (store.orders.FirstOrDefault(o => o.pkey == r.I("Pkey")) ?? throw No("فاکتور یافت نشد")).lines);

        Map("CustomerSmsList", r => store.messages.Where(m => m.pk_customer == 0 || m.pk_customer == r.I("Pkey"))
            .Select(m => new { m.pkey, m.header, m.body, m.is_priority, is_read = m.list_pk_customer_read.Contains(r.I("Pkey")) }));

        Map("CustomerSmsInsert", r =>
        {
            var m = store.messages.FirstOrDefault(m => m.pkey == r.I("Pkey2") && (m.pk_customer == 0 || m.pk_customer == r.I("Pkey"))) ?? throw No("پیام یافت نشد");
            if (!m.list_pk_customer_read.Contains(r.I("Pkey")))
                m.list_pk_customer_read.Add(r.I("Pkey"));
            return new { m.pkey };
        });

        Map("AboutUs", r => store.about, "GET");

        // The billing stand-in's payment page: the order and whether it is paid, nothing to pay with.
        app.MapGet("/payment/", (int pkey) =>
        {
            lock (store)
            {
                var o = store.orders.FirstOrDefault(x => x.pkey == pkey);
                return o == null ? Results.NotFound("فاکتور یافت نشد") : Results.Content(
                    $"<!DOCTYPE html><html dir=\"rtl\"><head><meta charset=\"utf-8\"><title>پرداخت فاکتور {o.sales_factor_number}</title></head><body>" +
                    $"<h1>فاکتور شماره {o.sales_factor_number}</h1><p>تاریخ: {o.date_sales_factor}</p><p>تحویل گیرنده: {o.name_transferee}</p>" +
                    $"<p>مبلغ قابل پرداخت: {Store.Money(o.sum_price)} ریال</p><p>وضعیت پرداخت: {(o.is_paid ? "پرداخت شده" : "پرداخت نشده")}</p></body></html>",
                    "text/html; charset=utf-8");
            }
        });

        // The name is ignored: every picture address answers with the same embedded PNG bytes, so
        // the app shows one image for all the pictures the seed names.
        app.MapGet("/pic/{name}", (string name) => Results.Bytes(png, "image/png"));
        return app;
    }
}
