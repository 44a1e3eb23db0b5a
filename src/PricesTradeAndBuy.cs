/*
 * Shared coin and foil-card prices that TradeChecker.CheckItem reads; items with no coin entry
 * here, such as the third shield and the skins, keep that method's 9999999 coin price.
 */
using UnityEngine;

public class PricesTradeAndBuy 
{
	public static int shield1CoinsPrice = 800;
	public static int shield2CoinsPrice = 1700;
	
	public static int speedReductionCoinsPrice = 2500;
	
	public static int ghostPotionCoinsPrice = 1000;

	public static int shield1FoilsPrice = 7;
	public static int shield2FoilsPrice = 15;
	public static int shield3FoilsPrice = 25;
	
	public static int speedReductionFoilsPrice = 20;
	
	public static int ghostPotionFoilsPrice = 10;
	public static int resurrectFoilsPrice = 5;
	
	public static int skinFoilsPrice = 35;
	
	public static int characterFoilsPrice = 120;
}
