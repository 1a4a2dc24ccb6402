namespace CustomerShop.Domain.Repositories
{
    using System.Linq;
    using Dapper;
    using Model;

    /// <summary>
    /// Single cars of the car catalogue in cs.Cars; both lookups return null when no car matches.
    /// </summary>
    public class CarRepository : Repository
    {
        private const string SelectCars = @"select CarEditionId, CarId, Brand, Series, Model, ModelType, PCD, Edition, TopSpeed,
                OriginalTyreSize, recommendedTyreSizes, RimSizeMin, RimSizeMax, YearBegin, YearEnd,
                LoadIndexMinFront, TPMS, LoadIndexMinBack
            from cs.Cars ";

        protected override string ConnectionStringSettingName
        {
            get { return "connection-webcache"; }
        }

        public Car ByCarId(int carId)
        {
            using (var conn = this.OpenConnection())
            {
                return conn.Query<Car>(SelectCars + "where CarId = @carId", new { carId }).FirstOrDefault();
            }
        }

        /// <summary>
        /// With several cars under one approval number, the one with the lowest car id wins.
        /// </summary>
        public Car ByApprovalNumber(string typeApprovalNumber, int subNumber)
        {
            using (var conn = this.OpenConnection())
            {
                return conn.Query<Car>(SelectCars + "where TypeApprovalNumber = @typeApprovalNumber and TypeApprovalSubNumber = @subNumber order by CarId",
                    new { typeApprovalNumber, subNumber }).FirstOrDefault();
            }
        }
    }
}
