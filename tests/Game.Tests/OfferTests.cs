/*
 * Checks how an offer with sub-offers derives cost, title and description from a level. The title
 * gets a Roman numeral only while generateSubOffers is set.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class OfferTests
{
    [Fact]
    public void SubOffersScaleCostTitleAndDescriptionWithLevel()
    {
        Offer offer = new Offer { key = "armor", title = "Armor", description = "+{0}% armor", cost = 100, generateSubOffers = true, subOfferMultiplier = 5 };

        // With a base cost of 100, level 3 is expected to cost 400, and with subOfferMultiplier 5,
        // level 4 fills "+{0}%" with 20.
        Assert.Equal(400, offer.translatedCost(3));
        Assert.Equal("Armor XIV", offer.translatedTitle(14));
        Assert.Equal("+20% armor", offer.translatedDescription(4));

        offer.generateSubOffers = false;
        Assert.Equal("Armor", offer.translatedTitle(14));
    }
}
