/*
 * Tracks the player's coin balance and which tours, characters, adventures, planes, boats and cars
 * are owned, as lists of flags indexed by item id. Coin top-ups go through the IAP store and are
 * credited in AuthenticatePurchase, while item purchases spend coins. Both kinds of purchase pass
 * through CompletePurchase, which runs the change at once when SignIn reports a signed-in user and
 * otherwise hands it to the confirmation menu. Each change to the balance raises CreditChanged.
 * Items lists the catalogue, and the purchased, unpurchased and total-cost queries filter it
 * against the flags. Custom XML reading and writing keep a fixed element order so the data
 * round-trips through SaveSystem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

[Serializable]
public sealed class PurchaseHistory : IXmlSerializable
{
    public const uint COST_TOUR = 650, COST_ADVENTURE = 140, COST_CHARACTER = 300, COST_VEHICLE = 200;
    /// <summary>
    /// Upper bound on the balance: PurchaseCredit refuses a top-up that would pass it, and
    /// AuthenticatePurchase clamps to it.
    /// </summary>
    public const uint MAX_CREDIT = 10000;
    /// <summary>
    /// Appended to the coin quantity to form the store product id, so a quantity of 500 becomes
    /// "500coins".
    /// </summary>
    const string COIN_ID = "coins";
    /// <summary>
    /// Set by the constructor and ReadXml, raised by AuthenticatePurchase and lowered by the item
    /// purchase actions.
    /// </summary>
    [SerializeField]
    private uint credit;

    /// <summary>
    /// Raised with the new balance after each successful top-up and each completed item purchase.
    /// </summary>
    public event EventHandler<EventArgs<uint>> CreditChanged;
    /// <summary>
    /// The constructor gives each list 10 entries and adventures 20, and ReadXml pads adventures
    /// back to 20. An id past a list's size throws when it is looked up or set.
    /// </summary>
    [SerializeField]
    private List<bool> tours, planes, boats, cars, characters, adventures;

    [XmlIgnore]
    public IEnumerable<PurchaseProxy> Items
    {
        // Builds a fresh catalogue on every call, in a fixed order: two tours, four characters,
        // then planes, boats and cars for ids 2 through 9, then ids 5 through 19 with only the id
        // set, so their mode stays at its default value.
        get
        {
            var items = new List<PurchaseProxy>();

            items.Add(new PurchaseProxy() { id = 2, mode = PurchaseMode.Tour });
            items.Add(new PurchaseProxy() { id = 3, mode = PurchaseMode.Tour });

            items.Add(new PurchaseProxy() { id = 8, mode = PurchaseMode.Character });
            items.Add(new PurchaseProxy() { id = 5, mode = PurchaseMode.Character });
            items.Add(new PurchaseProxy() { id = 6, mode = PurchaseMode.Character });
            items.Add(new PurchaseProxy() { id = 3, mode = PurchaseMode.Character });

            for (int i = 2; i < 10; ++i)
            {
                items.Add(new PurchaseProxy() { id = i, mode = PurchaseMode.Plane });
                items.Add(new PurchaseProxy() { id = i, mode = PurchaseMode.Boat });
                items.Add(new PurchaseProxy() { id = i, mode = PurchaseMode.Car });
            }

            for (int i = 5; i < 20; ++i)
            {
                items.Add(new PurchaseProxy() { id = i});
            }

            return items;
        }
    }

    [XmlIgnore]
    public IEnumerable<PurchaseProxy> UnpurchasedItems
    {
        // Walks a copy of the catalogue and removes each owned entry from the working list;
        // iterating the copy keeps the index valid while the working list shrinks. A mode's flag
        // list is read only when the mode matches, and an entry matching none of the six modes is
        // kept.
        get
        {
            var items = new List<PurchaseProxy>(Items);
            var itemsCopy = new List<PurchaseProxy>(items);

            for (int i = 0; i < itemsCopy.Count; ++i)
            {
                var item = itemsCopy[i];

                if (item.mode == PurchaseMode.Adventure && adventures[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Character && characters[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Tour && tours[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Plane && planes[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Boat && boats[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Car && cars[item.id])
                    items.Remove(item);
            }

            return items;
        }
    }

    [XmlIgnore]
    public IEnumerable<PurchaseProxy> PurchasedItems
    {
        // Same walk as UnpurchasedItems with the test inverted, so it removes entries whose flag
        // is clear; for entries in the six modes, the two results split the catalogue between
        // them.
        get
        {
            var items = new List<PurchaseProxy>(Items);
            var itemsCopy = new List<PurchaseProxy>(items);

            for (int i = 0; i < itemsCopy.Count; ++i)
            {
                var item = itemsCopy[i];

                if (item.mode == PurchaseMode.Adventure && !adventures[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Character && !characters[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Tour && !tours[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Plane && !planes[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Boat && !boats[item.id])
                    items.Remove(item);

                if (item.mode == PurchaseMode.Car && !cars[item.id])
                    items.Remove(item);
            }

            return items;
        }
    }
    [XmlIgnore]
    public int TotalPurchasableCost
    {
        // Adds each unpurchased entry's price by its mode; with only both tours and one plane
        // left, the result is 650 + 650 + 200 = 1500. The sum is built as a uint and cast to int
        // on return.
        get
        {
            uint totalCost = 0;

            var unpurchased = new List<PurchaseProxy>(UnpurchasedItems);

            for (int i = 0; i < unpurchased.Count; ++i)
            {
                var item = unpurchased[i];

                if (item.mode == PurchaseMode.Adventure)
                    totalCost += COST_ADVENTURE;

                if (item.mode == PurchaseMode.Character)
                    totalCost += COST_CHARACTER;

                if (item.mode == PurchaseMode.Tour)
                    totalCost += COST_TOUR;

                if (item.mode == PurchaseMode.Plane)
                    totalCost +=  COST_VEHICLE;

                if (item.mode == PurchaseMode.Boat)
                    totalCost += COST_VEHICLE;

                if (item.mode == PurchaseMode.Car)
                    totalCost +=  COST_VEHICLE;
            }

            return (int)totalCost;
        }
    }

    [XmlIgnore]
    public uint Credit
    {
        get
        {
            return credit;
        }
    }

    [XmlIgnore]
    public IEnumerable<bool> Tours
    {
        get { return tours; }
    }
    [XmlIgnore]
    public IEnumerable<bool> Adventures
    {
        get { return adventures; }
    }
    [XmlIgnore]
    public IEnumerable<bool> Characters
    {
        get { return characters; }
    }
    [XmlIgnore]
    public IEnumerable<bool> Planes
    {
        get { return planes; }
    }
    [XmlIgnore]
    public IEnumerable<bool> Boats
    {
        get { return boats; }
    }
    [XmlIgnore]
    public IEnumerable<bool> Cars
    {
        get { return cars; }
    }

    /// <summary>
    /// Starts with no coins and nothing owned. XmlSerializer also needs this parameterless
    /// constructor to create the instance before ReadXml replaces the lists.
    /// </summary>
    public PurchaseHistory()
    {
        credit = 0;

        characters = new List<bool>(10);
        adventures = new List<bool>(20);
        planes = new List<bool>(10);
        boats = new List<bool>(10);
        cars = new List<bool>(10);
        tours = new List<bool>(10);

        for (int i = 0; i < 10; ++i)
        {
            characters.Add(false);
            planes.Add(false);
            boats.Add(false);
            cars.Add(false);
            tours.Add(false);
        }
        for (int i = 0; i < 20; ++i)
        {
            adventures.Add(false);

        }
    }

    /// <summary>
    /// Starts a top-up only if the new balance would stay within MAX_CREDIT; with 9900 coins,
    /// asking for 200 gives 10100 and nothing happens. The wrapped action requests the consumable
    /// product, and the store callback passes its success flag to AuthenticatePurchase.
    /// </summary>
    public void PurchaseCredit(uint creditQuantity)
    {
        Debug.Log("purchase");

        if (credit + creditQuantity <= MAX_CREDIT)
        {
            Action purchaseAction = new Action(() =>
            {
                IAP.purchaseConsumableProduct(creditQuantity + COIN_ID, new Action<bool>(b =>
                {
                    AuthenticatePurchase(b, creditQuantity);
                }));
            }
            );

            CompletePurchase(purchaseAction);
        }
    }

    /// <summary>
    /// Reports the product id to PlayHaven purchase tracking as a filled purchase; any exception is
    /// logged and swallowed, so the caller carries on.
    /// </summary>
    public void BuyProduct(string product_id)
    {
        Debug.Log("Buy Product ProductID: " + product_id);
        try
        {
            var purchaseResolution = PlayHaven.PurchaseResolution.PurchaseResolutionFilled;
            PlayHaven.Purchase purchase = new PlayHaven.Purchase();
            purchase.productIdentifier = product_id;
            PlayHavenManager.instance.ProductPurchaseTrackingRequest(purchase, purchaseResolution);
        }
        catch (Exception e)
        {
            Debug.Log("An Exception was caught with: " + e.Message);
        }
    }

    /// <summary>
    /// On success it adds the coins, caps the balance, notifies listeners, then writes the history
    /// to PlayerPrefs and flushes it before closing menus. On failure it only logs and leaves the
    /// balance unchanged.
    /// </summary>
    public void AuthenticatePurchase(bool purchaseSucceeded, uint creditQuantity)
    {
        if(purchaseSucceeded)
        {
            Debug.Log("purchase succeeded");

                credit += creditQuantity;

                if(credit >= MAX_CREDIT)
                {
                    credit = MAX_CREDIT;
                }

                CreditChanged.Raise(this, Credit);
                SaveSystem.SavePurchaseHistory(this);
                SaveSystem.SaveToDisc();

            // Closes one menu, and a second one if the item purchase menu is still in the history,
            // then records the coin product for tracking.
            MenuController.Back();

            if(MenuController.MenuHistory.Contains(Menus.PurchaseItem))
            {
                MenuController.Back();
            }

            BuyProduct(creditQuantity + COIN_ID);

        }
        else
        {
            Debug.Log("purchase failed");
        }
    }

    /// <summary>
    /// Each item purchase checks the price against the balance when called, then wraps the
    /// deduction, the flag change and the menu close in one action for CompletePurchase. With too
    /// little credit nothing happens.
    /// </summary>
    public void PurchaseTour(int i)
    {
        if (Credit >= COST_TOUR)
        {


            Action purchaseAction = new Action(() =>
                {
                    credit -= COST_TOUR;
                    tours[i] = true;

                    CreditChanged.Raise(this, Credit);
                    MenuController.Back();
                }
                );

            CompletePurchase(purchaseAction);
        }
    }

    public void PurchaseCharacter(int i)
    {
        if (Credit >= COST_CHARACTER)
        {

            Action purchaseAction = new Action(() =>
                {
                    credit -= COST_CHARACTER;
                    characters[i] = true;

                    CreditChanged.Raise(this, Credit);
                    MenuController.Back();
                }
                );

            CompletePurchase(purchaseAction);
        }
    }

    /// <summary>
    /// For a signed-in user it runs the action at once and then saves PersistentData. Otherwise it
    /// stores the action in ConfirmMenu and opens the unsaved-purchase confirmation menu, and
    /// nothing is bought in this call.
    /// </summary>
    private void CompletePurchase(Action purchaseAction)
    {
        //Ensure user is signed in before allowing purchase
        var signedIn = SignIn.IsSignedIn;
        Debug.Log("IS SIGNED IN: " +  signedIn);

        if (!signedIn)
        {
           ConfirmMenu.purchaseConfirmationAction = purchaseAction;
           PersistentData.Sing.Menu = Menus.ConfirmUnsavedPurchase;
        }
        else
        {
            purchaseAction();
            PersistentData.Sing.Save();
        }
    }

    /// <summary>
    /// Same pattern at the adventure price; the adventures list has 20 slots, so ids up to 19 are
    /// valid.
    /// </summary>
    public void PurchaseAdventure(int i)
    {
        if (Credit >= COST_ADVENTURE)
        {
            Action purchaseAction = new Action(() =>
                {
                    credit -= COST_ADVENTURE;
                    adventures[i] = true;

                    CreditChanged.Raise(this, Credit);
                    MenuController.Back();
                }
                );

            CompletePurchase(purchaseAction);
        }
    }

    /// <summary>
    /// Planes, boats and cars share COST_VEHICLE and follow the same pattern.
    /// </summary>
    public void PurchasePlane(int i)
    {
        if (Credit >= COST_VEHICLE)
        {
            Action purchaseAction = new Action(() =>
                {
                    credit -= COST_VEHICLE;
                    planes[i] = true;

                    CreditChanged.Raise(this, Credit);
                    MenuController.Back();
                }
                );

            CompletePurchase(purchaseAction);
        }
    }

    public void PurchaseBoat(int i)
    {
        if (Credit >= COST_VEHICLE)
        {
            Action purchaseAction = new Action(() =>
                {
                    credit -= COST_VEHICLE;
                    boats[i] = true;

                    CreditChanged.Raise(this, Credit);
                    MenuController.Back();
                }
                );

            CompletePurchase(purchaseAction);
        }
    }

    public void PurchaseCar(int i)
    {
        if (Credit >= COST_VEHICLE)
        {
            Action purchaseAction = new Action(() =>
                {
                    credit -= COST_VEHICLE;
                    cars[i] = true;

                    CreditChanged.Raise(this, Credit);
                    MenuController.Back();
                }
                );

            CompletePurchase(purchaseAction);
        }
    }

    // IXmlSerializable Members
    public XmlSchema GetSchema() { return null; }

    // Implement IXmlSerializable's ReadXml method.
    public void ReadXml(XmlReader reader)
    {
        // Reads the elements in exactly the order WriteXml writes them, because each
        // ReadStartElement expects that named element next and throws otherwise. The reader starts
        // on the PurchaseHistory element that XmlSerializer writes around WriteXml's output, so
        // this method consumes it here and closes it at the end.
        XmlSerializer listSerializer = new XmlSerializer(typeof(List<bool>));

        XmlSerializer valueSerializer = new XmlSerializer(typeof(uint));

        reader.ReadStartElement("PurchaseHistory");

        reader.ReadStartElement("credit");
            credit = (uint)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("tours");
            tours = (List<bool>)listSerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("planes");
            planes = (List<bool>)listSerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("cars");
            cars = (List<bool>)listSerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("boats");
            boats = (List<bool>)listSerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("characters");
            characters = (List<bool>)listSerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("adventures");
            adventures = (List<bool>)listSerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadEndElement();

        // Pads a stored adventures list that is shorter than 20 with false, so ids up to 19 can be
        // looked up; a longer list is left as it is.
        for(int i = adventures.Count; i < 20; ++i)
        {
            adventures.Add(false);
        }
    }

    // Implement IXmlSerializable's WriteXml method.
    public void WriteXml(XmlWriter writer)
    {
        // Puts each value in its own named element, with the nested serializer writing its own
        // root inside it. No wrapper is written here because XmlSerializer supplies the
        // PurchaseHistory element.
        XmlSerializer listSerializer = new XmlSerializer(typeof(List<bool>));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(uint));

        writer.WriteStartElement("credit");
            valueSerializer.Serialize(writer, credit);
        writer.WriteEndElement();

        writer.WriteStartElement("tours");
            listSerializer.Serialize(writer, tours);
        writer.WriteEndElement();

        writer.WriteStartElement("planes");
            listSerializer.Serialize(writer, planes);
        writer.WriteEndElement();

        writer.WriteStartElement("cars");
            listSerializer.Serialize(writer, cars);
        writer.WriteEndElement();

        writer.WriteStartElement("boats");
            listSerializer.Serialize(writer, boats);
        writer.WriteEndElement();

        writer.WriteStartElement("characters");
            listSerializer.Serialize(writer, characters);
        writer.WriteEndElement();

        writer.WriteStartElement("adventures");
            listSerializer.Serialize(writer, adventures);
        writer.WriteEndElement();
    }
}
