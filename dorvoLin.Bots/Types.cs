/*
 * Enumerations with explicit numbers, so changing a value changes what any stored or converted
 * number means.
 */
using System;

namespace dorvoLin.Bots
{
    public enum TimeFrame
    {
        Current = 0,
        /// <summary>
        /// The hundreds digit gives the unit and the last two digits the count, for example H4 =
        /// 204 is four hours, and seconds use the 8xx range.
        /// </summary>
        M1 = 101,
        M5 = 105,
        M10 = 110,
        M15 = 115,
        M30 = 130,
        H1 = 201,
        H2 = 202,
        H3 = 203,
        H4 = 204,
        H6 = 206,
        H8 = 208,
        H12 = 212,
        D1 = 301,
        W1 = 401,
        MN = 501,
        Q1 = 601,
        Y1 = 701,
        S5 = 805,
        S10 = 810,
        S15 = 815,
        S30 = 830
    };

    public enum OrderType
    {
        /// <summary>
        /// OrderType 100–103 and PositionType 104–105 form one continuous range, so their values
        /// never overlap.
        /// </summary>
        BuyLimit = 100,
        SellLimit = 101,
        BuyStop = 102,
        SellStop = 103
    }

    public enum PositionType
    {
        Sell = 104,
        Buy = 105,
    }

    public enum ValueType
    {
        Time = 0,
        Open = 1,
        High = 2,
        Low = 3,
        Close = 4,
        Volume = 5
    }

    public enum MarketState
    {
        Opened = 0,
        Closed = 1,
    }
}
