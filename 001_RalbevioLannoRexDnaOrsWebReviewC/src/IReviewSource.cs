using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services.Review;
