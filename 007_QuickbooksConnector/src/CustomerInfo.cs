using System.Collections.ObjectModel;
using System;
using QuickbooksConnector.Requests;

namespace QuickbooksConnector
{
	
	public class CustomerInfo : ContactInfo
	{
		public CustomerInfo(Session session)
			: base(session)
		{
			_jobs = new Collection<Job>();
			_invoicesAll = new Collection<InvoiceTransaction>();
			_paymentsAll = new Collection<PaymentTransaction>();
			_estimatesAll = new Collection<EstimateTransaction>();
			_salesAll = new Collection<SalesTransaction>();
			_invoicesYTD = new Collection<InvoiceTransaction>();
			_paymentsYTD = new Collection<PaymentTransaction>();
			_estimatesYTD = new Collection<EstimateTransaction>();
			_salesYTD = new Collection<SalesTransaction>();
			_invoicesMTD = new Collection<InvoiceTransaction>();
			_paymentsMTD = new Collection<PaymentTransaction>();
			_estimatesMTD = new Collection<EstimateTransaction>();
			_salesMTD = new Collection<SalesTransaction>();
		}

		public override ContactBase Contact
		{
			get { return _customer; }
		}

		public double LastPurchaseAmt
		{
			get { return _lastPurchaseAmt; }
			set { _lastPurchaseAmt = value; }
		}

		public DateTime LastPurchaseDate
		{
			get { return _lastPurchaseDate; }
			set { _lastPurchaseDate = value; }
		}

		public double FirstPurchaseAmount
		{
			get { return _firstPurchaseAmount; }
			set { _firstPurchaseAmount = value; }
		}

		public DateTime FirstPurchaseDate
		{
			get { return _firstPurchaseDate; }
			set { _firstPurchaseDate = value; }
		}

		public double TotalPurchasesMTD
		{
			get { return _totalPurchasesMTD; }
			set { _totalPurchasesMTD = value; }
		}

		public double TotalPurchasesYTD
		{
			get { return _totalPurchasesYTD; }
			set { _totalPurchasesYTD = value; }
		}

		public double TotalPurchasesAll
		{
			get { return _totalPurchasesAll; }
			set { _totalPurchasesAll = value; }
		}

		public double AvgPurchaseAmount
		{
			get { return _avgPurchaseAmt; }
			set { _avgPurchaseAmt = value; }
		}

		public int DaysBetweenPurchase
		{
			get { return _daysBetweenPurchase; }
			set { _daysBetweenPurchase = value; }
		}

		public int DaysToRcvPmt
		{
			get { return _daysToRcvPmt; }
			set { _daysToRcvPmt = value; }
		}

		public Collection<Job> Jobs
		{
			get { return _jobs; }
		}

		public Collection<InvoiceTransaction> InvoicesAll
		{
			get { return _invoicesAll; }
		}

		public Collection<PaymentTransaction> PaymentsAll
		{
			get { return _paymentsAll; }
		}

		public Collection<EstimateTransaction> EstimatesAll
		{
			get { return _estimatesAll; }
		}

		public Collection<SalesTransaction> SalesAll
		{
			get { return _salesAll; }
		}

		public Collection<InvoiceTransaction> InvoicesYTD
		{
			get { return _invoicesYTD; }
		}

		public Collection<PaymentTransaction> PaymentsYTD
		{
			get { return _paymentsYTD; }
		}

		public Collection<EstimateTransaction> EstimatesYTD
		{
			get { return _estimatesYTD; }
		}

		public Collection<SalesTransaction> SalesYTD
		{
			get { return _salesYTD; }
		}

		public Collection<InvoiceTransaction> InvoicesMTD
		{
			get { return _invoicesMTD; }
		}

		public Collection<PaymentTransaction> PaymentsMTD
		{
			get { return _paymentsMTD; }
		}

		public Collection<EstimateTransaction> EstimatesMTD
		{
			get { return _estimatesMTD; }
		}

		public Collection<SalesTransaction> SalesMTD
		{
			get { return _salesMTD; }
		}

		#region Private

		internal void PopulateCalculatedFields()
		{
			// Count how many applied payments we have
			int paymentCount = 0;

			// Count of all transactions-
			// That is, how many purchases the customer has made
			int totalCounted = _invoicesAll.Count + _salesAll.Count;

			// Calculate for all purchases
			// For now, save aside estimates
			foreach (InvoiceTransaction invoice in _invoicesAll)
			{
				// Check for first/last purchase
				if (Utility.DateTimeInvalid(_firstPurchaseDate) ||
					invoice.Date < _firstPurchaseDate)
				{
					_firstPurchaseDate = invoice.Date;
					_firstPurchaseAmount = invoice.TotalAmount;
				}

				if (Utility.DateTimeInvalid(_lastPurchaseDate) ||
					invoice.Date >= _lastPurchaseDate)
				{
					_lastPurchaseDate = invoice.Date;
					_lastPurchaseAmt = invoice.TotalAmount;
				}

				if (invoice.BalanceRemaining > 0 && DateTime.Now > invoice.DueDate)
				{
					_customer.PastDue += invoice.BalanceRemaining;
				}

				// Add to the total
				_totalPurchasesAll += invoice.TotalAmount;
			}

			foreach (SalesTransaction sale in _salesAll)
			{
				_totalPurchasesAll += sale.TotalAmount;

				if (Utility.DateTimeInvalid(_firstPurchaseDate) ||
					sale.Date < _firstPurchaseDate)
				{
					_firstPurchaseDate = sale.Date;
					_firstPurchaseAmount = sale.TotalAmount;
				}

				if (sale.Date >= _lastPurchaseDate)
				{
					_lastPurchaseDate = sale.Date;
					_lastPurchaseAmt = sale.TotalAmount;
				}
			}

			// Calculate avg purchase amount
			if (totalCounted > 0)
			{
				_avgPurchaseAmt = _totalPurchasesAll / totalCounted;
			}

			// Calculate for MTD purchases
			foreach (InvoiceTransaction transaction in _invoicesMTD)
			{
				_totalPurchasesMTD += transaction.TotalAmount;
			}

			foreach (SalesTransaction sales in _salesMTD)
			{
				_totalPurchasesMTD += sales.TotalAmount;
			}

			// Calculate for YTD purchases
			foreach (InvoiceTransaction transaction in _invoicesYTD)
			{
				_totalPurchasesYTD += transaction.TotalAmount;
			}

			foreach (SalesTransaction sales in _salesYTD)
			{
				_totalPurchasesYTD += sales.TotalAmount;
			}

			// Calculate days to customer receives payment
			if (_paymentsAll.Count > 0)
			{
				// This is where we'll calculate the average days to get paid
				// Add all days together, then average them
				int totalDaysToPay = 0;

				foreach (PaymentTransaction payment in _paymentsAll)
				{
					// Need the payment date
					// Then we'll compare it with the date of each transaction it is applied to
					DateTime paymentDate = payment.Date;

					foreach (AppliedToTransaction applied in payment.AppliedToTransactions)
					{
						paymentCount++;

						// Calculate the number of days in between transactions
						DateTime appliedDate = applied.Date;

						TimeSpan difference = paymentDate.Subtract(appliedDate);

						totalDaysToPay += difference.Days;
					}

					// Also take the opportunity to populate the last payment days/amount
					if (payment.Date >= _customer.LastPaymentDate)
					{
						_customer.LastPaymentDate = payment.Date;
						_customer.LastPaymentAmount = payment.TotalAmount;
					}
				}

				// Now we have the total days to pay- calculate the average
				if (paymentCount > 0)
				{
					_daysToRcvPmt = totalDaysToPay / paymentCount;
				}
			}

			// Calculate days between purchase- how many days between purchases
			if (totalCounted > 0)
			{
				TimeSpan difference = _lastPurchaseDate.Subtract(_firstPurchaseDate);

				_daysBetweenPurchase = difference.Days / totalCounted;
			}
		}

		#endregion
		#region Public

		// Load from quickbooks
		public override void LoadFromQuickbooks(string listId)
		{
			// This process will fetch the full customer and invoice information
			Request request = new Request();

			// Fetch the customer
			CustomerQueryRq customerQuery = new CustomerQueryRq();
			customerQuery.ListIds.Add(listId);
			request.AddQuery(customerQuery);

			// Fetch the invoices Fetch the payments Fetch the sales receipts Fetch the estimates
			GenericQueryRq invoiceQuery = new GenericQueryRq(QueryRqType.Invoice);
			invoiceQuery.ListId = listId;
			request.AddQuery(invoiceQuery);
			GenericQueryRq paymentQuery = new GenericQueryRq(QueryRqType.Payment);
			paymentQuery.ListId = listId;
			request.AddQuery(paymentQuery);
			GenericQueryRq salesQuery = new GenericQueryRq(QueryRqType.Sales);
			salesQuery.ListId = listId;
			request.AddQuery(salesQuery);
			GenericQueryRq estimateQuery = new GenericQueryRq(QueryRqType.Estimate);
			estimateQuery.ListId = listId;
			request.AddQuery(estimateQuery);

			// MTD
			GenericQueryRq mtdInvoiceQuery = new GenericQueryRq(QueryRqType.Invoice);
			mtdInvoiceQuery.ListId = listId;
			mtdInvoiceQuery.TransactionDateRangeType = TransactionDateRangeType.ThisMonthToDate;
			request.AddQuery(mtdInvoiceQuery);
			GenericQueryRq mtdPaymentQuery = new GenericQueryRq(QueryRqType.Payment);
			mtdPaymentQuery.ListId = listId;
			mtdPaymentQuery.TransactionDateRangeType = TransactionDateRangeType.ThisMonthToDate;
			request.AddQuery(mtdPaymentQuery);
			GenericQueryRq mtdSalesQuery = new GenericQueryRq(QueryRqType.Sales);
			mtdSalesQuery.ListId = listId;
			mtdSalesQuery.TransactionDateRangeType = TransactionDateRangeType.ThisMonthToDate;
			request.AddQuery(mtdSalesQuery);
			GenericQueryRq mtdEstimateQuery = new GenericQueryRq(QueryRqType.Estimate);
			mtdEstimateQuery.ListId = listId;
			mtdEstimateQuery.TransactionDateRangeType = TransactionDateRangeType.ThisMonthToDate;
			request.AddQuery(mtdEstimateQuery);

			// YTD
			GenericQueryRq ytdInvoiceQuery = new GenericQueryRq(QueryRqType.Invoice);
			ytdInvoiceQuery.ListId = listId;
			ytdInvoiceQuery.TransactionDateRangeType = TransactionDateRangeType.ThisFiscalYearToDate;
			request.AddQuery(ytdInvoiceQuery);
			GenericQueryRq ytdPaymentQuery = new GenericQueryRq(QueryRqType.Payment);
			ytdPaymentQuery.ListId = listId;
			ytdPaymentQuery.TransactionDateRangeType = TransactionDateRangeType.ThisFiscalYearToDate;
			request.AddQuery(ytdPaymentQuery);
			GenericQueryRq ytdSalesQuery = new GenericQueryRq(QueryRqType.Sales);
			ytdSalesQuery.ListId = listId;
			ytdSalesQuery.TransactionDateRangeType = TransactionDateRangeType.ThisFiscalYearToDate;
			request.AddQuery(ytdSalesQuery);
			GenericQueryRq ytdEstimateQuery = new GenericQueryRq(QueryRqType.Estimate);
			ytdEstimateQuery.ListId = listId;
			ytdEstimateQuery.TransactionDateRangeType = TransactionDateRangeType.ThisFiscalYearToDate;
			request.AddQuery(ytdEstimateQuery);

			// Now we've added all of our queries- process the response
			ResponseHandler handler = new ResponseHandler(_session.ProcessRequest(request.GetXml()));

			// Populate from the response
			PopulateFromHandler(handler);

			// Now fetch the jobs.  Doing this separately because it uses a different query
			request = new Request();

			// Jobs are just 'customers' whose 'JobStatus' field has been populated, nothing else has been changed.
			// This means you have to use the full name of the customer to fetch the list of jobs
			// (The parent is populated, too, but there is no way to use its ListId to fetch a list of jobs without having
			// calculated the list already)
			string fullName = Contact.FullName;
			int jobIndex = fullName.IndexOf(":");

			if (jobIndex > 0)
			{
				fullName = fullName.Substring(0, jobIndex);
			}
			CustomerQueryRq jobQuery = new CustomerQueryRq();
			jobQuery.NameFilter.MatchName = fullName;
			jobQuery.NameFilter.MatchCriterion = MatchCriterion.StartsWith;
			request.AddQuery(jobQuery);

			// Process the request
			handler = new ResponseHandler(_session.ProcessRequest(request.GetXml()));

			// Carry out the jobs population process
			PopulateJobsFromHandler(handler);
		}

		public void PopulateJobsFromHandler(QuickbooksConnector.ResponseHandler handler)
		{
			JobsQueryRs response = new JobsQueryRs();

			// Pass the cust query response & see if we get jobs results back
			System.Xml.XmlReader reader = handler.LocateResponse(ResponseType.CustomerQueryRs);

			if (reader == null)
			{
				throw new QuickbooksConnectorException("Could not locate jobs in response");
			}
			response.Deserialize(reader);
			_jobs = response.Items;
		}

		public void PopulateFromHandler(ResponseHandler handler)
		{
			for (int i = 0 ; i < 3 ; i++)
			{
				// Grab the customer first- on the first iteration
				if (i == 0)
				{
					CustomerQueryRs custResponse = new CustomerQueryRs();

					// Pass the cust query response
					System.Xml.XmlReader reader = handler.LocateResponse(ResponseType.CustomerQueryRs);

					if (reader == null)
					{
						throw new QuickbooksConnectorException("Could not locate customer in response");
					}
					custResponse.Deserialize(reader);
					if (custResponse.Items.Count > 0) { _customer = custResponse.Items[0]; }
				}
				// MTD and YTD have To Date included- slight variation in string
				string queryErrorMessageText = (i == 0) ? "Could not locate {0} in response" : "Could not locate {0} MTD in response";
				if (i == 2) { queryErrorMessageText = "Could not locate {0} YTD in response"; }

				// Grab the invoices and load them in
				InvoiceQueryRs invoiceResponse = new InvoiceQueryRs();

				// Pass the invoice query response
				System.Xml.XmlReader invoiceReader = handler.LocateResponse(ResponseType.InvoiceQueryRs);

				if (invoiceReader == null)
				{
					throw new QuickbooksConnectorException(string.Format(queryErrorMessageText, "invoices"));
				}

				invoiceResponse.Deserialize(invoiceReader);

				// Grab the payments and load them in
				ReceivePaymentQueryRs paymentResponse = new ReceivePaymentQueryRs();

				// Pass the payment query response
				System.Xml.XmlReader paymentReader = handler.LocateResponse(ResponseType.ReceivePaymentQueryRs);

				if (paymentReader == null)
				{
					throw new QuickbooksConnectorException(string.Format(queryErrorMessageText, "payments"));
				}
				paymentResponse.Deserialize(paymentReader);

				// Grab the sales transactions
				SalesReceiptQueryRs salesResponse = new SalesReceiptQueryRs();

				// Pass the sales query response
				System.Xml.XmlReader salesReader = handler.LocateResponse(ResponseType.SalesReceiptQueryRs);

				if (salesReader == null)
				{
					throw new QuickbooksConnectorException(string.Format(queryErrorMessageText, "sales"));
				}
				salesResponse.Deserialize(salesReader);

				// Grab the estimates
				EstimateQueryRs estimateResponse = new EstimateQueryRs();

				// Pass the estimate response
				System.Xml.XmlReader estimateReader = handler.LocateResponse(ResponseType.EstimateQueryRs);

				if (estimateReader == null)
				{
					throw new QuickbooksConnectorException(string.Format(queryErrorMessageText, "estimates"));
				}
				estimateResponse.Deserialize(estimateReader);

				// Load these into variables
				switch (i)
				{
					case 0:
					{
						_invoicesAll = invoiceResponse.Items;
						_paymentsAll = paymentResponse.Items;
						_salesAll = salesResponse.Items;
						_estimatesAll = estimateResponse.Items;
						break;
					}
					case 1:
					{
						_invoicesMTD = invoiceResponse.Items;
						_paymentsMTD = paymentResponse.Items;
						_salesMTD = salesResponse.Items;
						_estimatesMTD = estimateResponse.Items;
						break;
					}
					case 2:
					{
						_invoicesYTD = invoiceResponse.Items;
						_paymentsYTD = paymentResponse.Items;
						_salesYTD = salesResponse.Items;
						_estimatesYTD = estimateResponse.Items;
						break;
					}
				}
			}
			PopulateCalculatedFields();
		}

		#endregion

		private double _lastPurchaseAmt;
		private DateTime _lastPurchaseDate;
		private DateTime _firstPurchaseDate;
		private double _firstPurchaseAmount;
		private double _totalPurchasesMTD;
		private double _totalPurchasesYTD;
		private double _totalPurchasesAll;
		private double _avgPurchaseAmt;
		private int _daysBetweenPurchase;
		private int _daysToRcvPmt;
		private Customer _customer;
		private Collection<Job> _jobs;
		private Collection<InvoiceTransaction> _invoicesAll;
		private Collection<PaymentTransaction> _paymentsAll;
		private Collection<EstimateTransaction> _estimatesAll;
		private Collection<SalesTransaction> _salesAll;
		// YTD
		private Collection<InvoiceTransaction> _invoicesYTD;
		private Collection<PaymentTransaction> _paymentsYTD;
		private Collection<EstimateTransaction> _estimatesYTD;
		private Collection<SalesTransaction> _salesYTD;
		// MTD
		private Collection<InvoiceTransaction> _invoicesMTD;
		private Collection<PaymentTransaction> _paymentsMTD;
		private	Collection<EstimateTransaction> _estimatesMTD;
		private Collection<SalesTransaction> _salesMTD;
	}
}
