// Small working replacement of the shop's web API: the in-memory data it works on, seeded from
// seed.json beside it. Names are the JSON names the app reads. Also holds the plain stand-ins of
// the SMS gateway (codes printed and kept by mobile) and of the billing service (an order is
// unpaid until a test calls MarkPaid). Readers from outside lock the store, as the endpoints do.
using System.Globalization;
using System.Text.Json;

namespace DrariVia.Api;

/// <summary>
/// Load reads seed.json into these JSON-shaped records. Derive then fills three things from the
/// products they name: each group's leaf flag, the gift product names in discount_type 4 tiers, and
/// the fields of special home-page items (type_desing 4).
/// </summary>
public class Collection { public int pkey { get; set; } public int pk_collection_parent { get; set; } public string name_collection { get; set; } }

public class Group
{
    public int pkey { get; set; }
    public int pk_parent { get; set; }
    public string name_group { get; set; }
    public string address_picture { get; set; }
    public bool not_has_next_level { get; set; }
}

public class Basket { public int pk_product_basket { get; set; } public string name_basket { get; set; } public double inventory { get; set; } }

public class Tier
{
    public int discount_type { get; set; }
    public double min_count { get; set; }
    public double max_count { get; set; }
    public double amount { get; set; }
    public int pk_product_complimentary { get; set; }
    public int pk_product_basket_complimentary { get; set; }
    public string name_product_compelet_complimentary { get; set; } = "";
    public string comment { get; set; }
}

public class Description { public string titr_description { get; set; } public string body_description { get; set; } public int capacity_description { get; set; } }

public class Picture { public string address_pic { get; set; } public int capacity_pic { get; set; } }

public class Product
{
    public int pkey { get; set; }
    public int pk_group { get; set; }
    public List<int> list_set { get; set; } = new();
    public string name_product { get; set; }
    public string barcode { get; set; }
    public string address_pic { get; set; }
    public double sales_price1 { get; set; }
    public double sales_price2 { get; set; }
    public int sales_discount_percent { get; set; }
    public double inventory { get; set; }
    public bool is_weight { get; set; }
    public double max_order { get; set; }
    public double step_order { get; set; }
    public List<Basket> list_product_basket { get; set; } = new();
    public List<Tier> list_product_complimentary { get; set; } = new();
    public List<Description> list_product_description { get; set; } = new();
    public List<Picture> list_product_pic { get; set; } = new();
    /// <summary>The offer shown beside the product: its first gift tier's comment.</summary>
    public string Offer() => list_product_complimentary.FirstOrDefault()?.comment ?? "";
}

public class Detail
{
    public int pkey { get; set; }
    public int capacity { get; set; }
    public string address_pic { get; set; }
    public int heghit { get; set; }
    public int width { get; set; }
    public string name_item_desing { get; set; }
    public int pk_set { get; set; }
    public int type_view { get; set; }
    public bool has_complimentary { get; set; }
    public string comment_complimentary { get; set; }
    public int sales_discount_percent { get; set; }
    public string sales_price1_format { get; set; }
    public string sales_price2_format { get; set; }
}

public class Section
{
    public int pkey { get; set; }
    public int capacity { get; set; }
    public int type_desing { get; set; }
    public int type_view { get; set; }
    public int width { get; set; }
    public int height { get; set; }
    public List<Detail> list_page_home_object_detail { get; set; } = new();
}

public class StateCity { public int pkey { get; set; } public int pk_state { get; set; } public string name_city_state { get; set; } public bool is_state { get; set; } }

public class Customer
{
    public int pkey { get; set; }
    public string mobile { get; set; } = "";
    public string password { get; set; } = "";
    public string name_customer { get; set; } = "";
    public string family_customer { get; set; } = "";
    public string phone { get; set; } = "";
    public string area_code { get; set; } = "";
    public string brithDay { get; set; } = "";
    public string wedding_day { get; set; } = "";
    public bool is_man { get; set; }
    public bool is_married { get; set; }
    public bool is_register { get; set; }
    public bool is_active { get; set; }
    public string NameFamily() => (name_customer + " " + family_customer).Trim();
}

public class Address
{
    public int pkey { get; set; }
    public int pk_customer { get; set; }
    public int pk_city_state { get; set; }
    public string transferee { get; set; }
    public string mobile { get; set; }
    public string phone { get; set; }
    public string area_code { get; set; }
    public string postal_code { get; set; }
    public string address { get; set; }
    public string name_compelet_city_state { get; set; }
}

public class Child { public int pk_product_basket { get; set; } public string name_product_child { get; set; } public string name_product_basket_child { get; set; } public double sales_amount_child { get; set; } }

/// <summary>A line of an open basket or of an order; gift lines point at their line by pk_parent_complimentary.</summary>
public class Line
{
    public int pkey { get; set; }
    public int pk_customer { get; set; }
    public int pk_collection { get; set; }
    public int pk_product { get; set; }
    public string name_product { get; set; }
    public double sales_amount { get; set; }
    public double sales_price1 { get; set; }
    public double sales_price2 { get; set; }
    public double sum_price { get; set; }
    public bool is_complimentary { get; set; }
    public int pk_parent_complimentary { get; set; }
    public bool has_basket { get; set; }
    public bool has_production { get; set; }
    /// <summary>The cash gift (discount_type 3) earned by this line.</summary>
    public double cash_complimentary { get; set; }
    public List<Child> list_sales_factor_detail_child { get; set; } = new();
}

public class Order
{
    public int pkey { get; set; }
    public int pk_customer { get; set; }
    public int pk_collection { get; set; }
    public int sales_factor_number { get; set; }
    public string date_sales_factor { get; set; }
    public string date_delivery { get; set; }
    public string time_schedule { get; set; }
    public int status_code { get; set; }
    public string status_name { get; set; }
    public int payment_type { get; set; }
    public string payment_name { get; set; }
    public bool is_paid { get; set; }
    public string mobile { get; set; }
    public string name_transferee { get; set; }
    public string address { get; set; }
    public string postal_code { get; set; }
    public string tell { get; set; }
    public double sum_price { get; set; }
    public double sum_price_discount { get; set; }
    public List<Line> lines { get; set; } = new();
}

public class Sms
{
    public int pkey { get; set; }
    /// <summary>0 sends it to everyone.</summary>
    public int pk_customer { get; set; }
    public string header { get; set; }
    public string body { get; set; }
    public bool is_priority { get; set; }
    public List<int> list_pk_customer_read { get; set; } = new();
}

public class Roll { public string header { get; set; } public string body { get; set; } }

public class About
{
    public string phone_support { get; set; }
    public string mobile_support { get; set; }
    public string address { get; set; }
    public string telegram { get; set; }
    public string instagram { get; set; }
    public List<Roll> list_roll { get; set; } = new();
}

public class ScheduleTime { public int pk_schedule { get; set; } public string time_schedule { get; set; } }

/// <summary>Deliveries run on the next <c>days</c> days after today, each with the same time slots.</summary>
public class ScheduleSeed { public string type_payment { get; set; } public int days { get; set; } public List<ScheduleTime> list_scheduleTime { get; set; } = new(); }

public class Store
{
    public List<Collection> collections { get; set; }
    public List<Group> groups { get; set; }
    public List<Product> products { get; set; }
    public List<Section> sections { get; set; }
    public List<StateCity> states_cities { get; set; }
    public List<Customer> customers { get; set; }
    public List<Address> addresses { get; set; }
    /// <summary>The open basket lines of every customer.</summary>
    public List<Line> basket { get; set; } = new();
    public List<Order> orders { get; set; }
    public List<Sms> messages { get; set; }
    public About about { get; set; }
    public ScheduleSeed schedule { get; set; }

    /// <summary>SMS stand-in: the last code sent to each mobile.</summary>
    public Dictionary<string, string> sms_sent { get; } = new();
    /// <summary>Codes sent and not used yet, by mobile.</summary>
    public Dictionary<string, string> codes { get; } = new();
    /// <summary>Sign-ups waiting for their code, by mobile.</summary>
    public Dictionary<string, Customer> sign_ups { get; } = new();
    /// <summary>Mobiles whose reset code was confirmed; each allows one ChangePassword without the old one.</summary>
    public HashSet<string> resets { get; } = new();

    /// <summary>Fresh data from seed.json; "{site}" in it becomes the server's own address.</summary>
    public static Store Load(string site)
    {
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace("{site}", site));
        store.Derive();
        return store;
    }

    void Derive()
    {
        foreach (var g in groups)
            g.not_has_next_level = !groups.Any(c => c.pk_parent == g.pkey);
        foreach (var t in products.SelectMany(p => p.list_product_complimentary).Where(t => t.discount_type == 4))
        {
            var gift = products.First(p => p.pkey == t.pk_product_complimentary);
            t.name_product_compelet_complimentary = (gift.name_product + " " + gift.list_product_basket.FirstOrDefault(b => b.pk_product_basket == t.pk_product_basket_complimentary)?.name_basket).Trim();
        }
        // Special products (type_desing 4) show the product named by pk_set.
        foreach (var d in sections.Where(s => s.type_desing == 4).SelectMany(s => s.list_page_home_object_detail))
        {
            var p = products.First(p => p.pkey == d.pk_set);
            d.name_item_desing = p.name_product;
            d.address_pic = p.address_pic;
            d.sales_discount_percent = p.sales_discount_percent;
            d.sales_price1_format = Money(p.sales_price1);
            d.sales_price2_format = Money(p.sales_price2);
            d.has_complimentary = p.list_product_complimentary.Count > 0;
            d.comment_complimentary = p.Offer();
        }
    }

    public static string Money(double value) => value.ToString("#,0", CultureInfo.InvariantCulture);

    public static string Persian(DateTime day)
    {
        var calendar = new PersianCalendar();
        return $"{calendar.GetYear(day):0000}/{calendar.GetMonth(day):00}/{calendar.GetDayOfMonth(day):00}";
    }

    /// <summary>SMS gateway stand-in: a random 5-digit code, printed and kept for the mobile.</summary>
    public void SendCode(string mobile)
    {
        var code = Random.Shared.Next(10000, 100000).ToString();
        codes[mobile] = sms_sent[mobile] = code;
        Console.WriteLine($"SMS to {mobile}: code {code}");
    }

    public string LastSms(string mobile) { lock (this) return sms_sent.GetValueOrDefault(mobile); }

    /// <summary>Billing stand-in: only this call marks an order paid.</summary>
    public void MarkPaid(int pk_sales_factor) { lock (this) orders.Single(o => o.pkey == pk_sales_factor).is_paid = true; }

    public List<Line> Basket(int pk_customer) { lock (this) return basket.Where(l => l.pk_customer == pk_customer).ToList(); }
}
