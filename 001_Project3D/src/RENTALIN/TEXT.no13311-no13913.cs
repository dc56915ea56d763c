/*
 * Holds a contiguous block of 603 static string slots, no13311 through no13913, on the partial
 * TEXT class. Any code can read them, but only code declared inside TEXT can assign them. None of
 * the properties has an initializer, so every slot starts as null and stays null until a member of
 * TEXT assigns it. Because they are static, each slot holds one value shared by every reader for
 * the life of the application domain, and a read returns whatever the latest assignment stored.
 * The accessors only store and return a reference: they do not validate, convert, cache or notify.
 */
using UnityEngine;

namespace RENTALIN
{
/**
 * 文本
 */
public partial class TEXT
{ 
    /// <summary>
    /// First slot of the block. The numbers rise by exactly one per property down to no13913, so
    /// the slot for number n is the (n − 13311 + 1)th property here. For example, no13400 is the
    /// 90th, because 13400 − 13311 = 89 properties come before it.
    /// </summary>
    public static string no13311
    {
        // The auto-implemented getter returns the hidden backing field unchanged. Before any
        // assignment it returns null, so code that concatenates, formats or takes the Length of
        // the result must allow for null.
        get;
        // The private setter limits writes to members of TEXT, including those in its other
        // partial declarations. Outside code that tries to assign the slot fails to compile, so
        // every value must come from within TEXT.
        private set;
    }

    public static string no13312
    {
        get;
        private set;
    }

    public static string no13313
    {
        get;
        private set;
    }

    public static string no13314
    {
        get;
        private set;
    }

    public static string no13315
    {
        get;
        private set;
    }

    public static string no13316
    {
        get;
        private set;
    }

    public static string no13317
    {
        get;
        private set;
    }

    public static string no13318
    {
        get;
        private set;
    }

    public static string no13319
    {
        get;
        private set;
    }

    public static string no13320
    {
        get;
        private set;
    }

    public static string no13321
    {
        get;
        private set;
    }

    public static string no13322
    {
        get;
        private set;
    }

    public static string no13323
    {
        get;
        private set;
    }

    public static string no13324
    {
        get;
        private set;
    }

    public static string no13325
    {
        get;
        private set;
    }

    public static string no13326
    {
        get;
        private set;
    }

    public static string no13327
    {
        get;
        private set;
    }

    public static string no13328
    {
        get;
        private set;
    }

    public static string no13329
    {
        get;
        private set;
    }

    public static string no13330
    {
        get;
        private set;
    }

    public static string no13331
    {
        get;
        private set;
    }

    public static string no13332
    {
        get;
        private set;
    }

    public static string no13333
    {
        get;
        private set;
    }

    public static string no13334
    {
        get;
        private set;
    }

    public static string no13335
    {
        get;
        private set;
    }

    public static string no13336
    {
        get;
        private set;
    }

    public static string no13337
    {
        get;
        private set;
    }

    public static string no13338
    {
        get;
        private set;
    }

    public static string no13339
    {
        get;
        private set;
    }

    public static string no13340
    {
        get;
        private set;
    }

    public static string no13341
    {
        get;
        private set;
    }

    public static string no13342
    {
        get;
        private set;
    }

    public static string no13343
    {
        get;
        private set;
    }

    public static string no13344
    {
        get;
        private set;
    }

    public static string no13345
    {
        get;
        private set;
    }

    public static string no13346
    {
        get;
        private set;
    }

    public static string no13347
    {
        get;
        private set;
    }

    public static string no13348
    {
        get;
        private set;
    }

    public static string no13349
    {
        get;
        private set;
    }

    public static string no13350
    {
        get;
        private set;
    }

    public static string no13351
    {
        get;
        private set;
    }

    public static string no13352
    {
        get;
        private set;
    }

    public static string no13353
    {
        get;
        private set;
    }

    public static string no13354
    {
        get;
        private set;
    }

    public static string no13355
    {
        get;
        private set;
    }

    public static string no13356
    {
        get;
        private set;
    }

    public static string no13357
    {
        get;
        private set;
    }

    public static string no13358
    {
        get;
        private set;
    }

    public static string no13359
    {
        get;
        private set;
    }

    public static string no13360
    {
        get;
        private set;
    }

    public static string no13361
    {
        get;
        private set;
    }

    public static string no13362
    {
        get;
        private set;
    }

    public static string no13363
    {
        get;
        private set;
    }

    public static string no13364
    {
        get;
        private set;
    }

    public static string no13365
    {
        get;
        private set;
    }

    public static string no13366
    {
        get;
        private set;
    }

    public static string no13367
    {
        get;
        private set;
    }

    public static string no13368
    {
        get;
        private set;
    }

    public static string no13369
    {
        get;
        private set;
    }

    public static string no13370
    {
        get;
        private set;
    }

    public static string no13371
    {
        get;
        private set;
    }

    public static string no13372
    {
        get;
        private set;
    }

    public static string no13373
    {
        get;
        private set;
    }

    public static string no13374
    {
        get;
        private set;
    }

    public static string no13375
    {
        get;
        private set;
    }

    public static string no13376
    {
        get;
        private set;
    }

    public static string no13377
    {
        get;
        private set;
    }

    public static string no13378
    {
        get;
        private set;
    }

    public static string no13379
    {
        get;
        private set;
    }

    public static string no13380
    {
        get;
        private set;
    }

    public static string no13381
    {
        get;
        private set;
    }

    public static string no13382
    {
        get;
        private set;
    }

    public static string no13383
    {
        get;
        private set;
    }

    public static string no13384
    {
        get;
        private set;
    }

    public static string no13385
    {
        get;
        private set;
    }

    public static string no13386
    {
        get;
        private set;
    }

    public static string no13387
    {
        get;
        private set;
    }

    public static string no13388
    {
        get;
        private set;
    }

    public static string no13389
    {
        get;
        private set;
    }

    public static string no13390
    {
        get;
        private set;
    }

    public static string no13391
    {
        get;
        private set;
    }

    public static string no13392
    {
        get;
        private set;
    }

    public static string no13393
    {
        get;
        private set;
    }

    public static string no13394
    {
        get;
        private set;
    }

    public static string no13395
    {
        get;
        private set;
    }

    public static string no13396
    {
        get;
        private set;
    }

    public static string no13397
    {
        get;
        private set;
    }

    public static string no13398
    {
        get;
        private set;
    }

    public static string no13399
    {
        get;
        private set;
    }

    /// <summary>
    /// no13400 is the 90th slot, worked out in the comment on no13311. Like every slot here, it
    /// shares nothing with its neighbours: assigning one number leaves all others unchanged, so
    /// filling the block takes one assignment per name.
    /// </summary>
    public static string no13400
    {
        // Returns the same reference each time until the next assignment. Strings are immutable,
        // so a caller that kept an earlier result still holds the old text after the slot is
        // reassigned.
        get;
        private set;
    }

    public static string no13401
    {
        get;
        private set;
    }

    public static string no13402
    {
        get;
        private set;
    }

    public static string no13403
    {
        get;
        private set;
    }

    public static string no13404
    {
        get;
        private set;
    }

    public static string no13405
    {
        get;
        private set;
    }

    public static string no13406
    {
        get;
        private set;
    }

    public static string no13407
    {
        get;
        private set;
    }

    public static string no13408
    {
        get;
        private set;
    }

    public static string no13409
    {
        get;
        private set;
    }

    public static string no13410
    {
        get;
        private set;
    }

    public static string no13411
    {
        get;
        private set;
    }

    public static string no13412
    {
        get;
        private set;
    }

    public static string no13413
    {
        get;
        private set;
    }

    public static string no13414
    {
        get;
        private set;
    }

    public static string no13415
    {
        get;
        private set;
    }

    public static string no13416
    {
        get;
        private set;
    }

    public static string no13417
    {
        get;
        private set;
    }

    public static string no13418
    {
        get;
        private set;
    }

    public static string no13419
    {
        get;
        private set;
    }

    public static string no13420
    {
        get;
        private set;
    }

    public static string no13421
    {
        get;
        private set;
    }

    public static string no13422
    {
        get;
        private set;
    }

    public static string no13423
    {
        get;
        private set;
    }

    public static string no13424
    {
        get;
        private set;
    }

    public static string no13425
    {
        get;
        private set;
    }

    public static string no13426
    {
        get;
        private set;
    }

    public static string no13427
    {
        get;
        private set;
    }

    public static string no13428
    {
        get;
        private set;
    }

    public static string no13429
    {
        get;
        private set;
    }

    public static string no13430
    {
        get;
        private set;
    }

    public static string no13431
    {
        get;
        private set;
    }

    public static string no13432
    {
        get;
        private set;
    }

    public static string no13433
    {
        get;
        private set;
    }

    public static string no13434
    {
        get;
        private set;
    }

    public static string no13435
    {
        get;
        private set;
    }

    public static string no13436
    {
        get;
        private set;
    }

    public static string no13437
    {
        get;
        private set;
    }

    public static string no13438
    {
        get;
        private set;
    }

    public static string no13439
    {
        get;
        private set;
    }

    public static string no13440
    {
        get;
        private set;
    }

    public static string no13441
    {
        get;
        private set;
    }

    public static string no13442
    {
        get;
        private set;
    }

    public static string no13443
    {
        get;
        private set;
    }

    public static string no13444
    {
        get;
        private set;
    }

    public static string no13445
    {
        get;
        private set;
    }

    public static string no13446
    {
        get;
        private set;
    }

    public static string no13447
    {
        get;
        private set;
    }

    public static string no13448
    {
        get;
        private set;
    }

    public static string no13449
    {
        get;
        private set;
    }

    public static string no13450
    {
        get;
        private set;
    }

    public static string no13451
    {
        get;
        private set;
    }

    public static string no13452
    {
        get;
        private set;
    }

    public static string no13453
    {
        get;
        private set;
    }

    public static string no13454
    {
        get;
        private set;
    }

    public static string no13455
    {
        get;
        private set;
    }

    public static string no13456
    {
        get;
        private set;
    }

    public static string no13457
    {
        get;
        private set;
    }

    public static string no13458
    {
        get;
        private set;
    }

    public static string no13459
    {
        get;
        private set;
    }

    public static string no13460
    {
        get;
        private set;
    }

    public static string no13461
    {
        get;
        private set;
    }

    public static string no13462
    {
        get;
        private set;
    }

    public static string no13463
    {
        get;
        private set;
    }

    public static string no13464
    {
        get;
        private set;
    }

    public static string no13465
    {
        get;
        private set;
    }

    public static string no13466
    {
        get;
        private set;
    }

    public static string no13467
    {
        get;
        private set;
    }

    public static string no13468
    {
        get;
        private set;
    }

    public static string no13469
    {
        get;
        private set;
    }

    public static string no13470
    {
        get;
        private set;
    }

    public static string no13471
    {
        get;
        private set;
    }

    public static string no13472
    {
        get;
        private set;
    }

    public static string no13473
    {
        get;
        private set;
    }

    public static string no13474
    {
        get;
        private set;
    }

    public static string no13475
    {
        get;
        private set;
    }

    public static string no13476
    {
        get;
        private set;
    }

    public static string no13477
    {
        get;
        private set;
    }

    public static string no13478
    {
        get;
        private set;
    }

    public static string no13479
    {
        get;
        private set;
    }

    public static string no13480
    {
        get;
        private set;
    }

    public static string no13481
    {
        get;
        private set;
    }

    public static string no13482
    {
        get;
        private set;
    }

    public static string no13483
    {
        get;
        private set;
    }

    public static string no13484
    {
        get;
        private set;
    }

    public static string no13485
    {
        get;
        private set;
    }

    public static string no13486
    {
        get;
        private set;
    }

    public static string no13487
    {
        get;
        private set;
    }

    public static string no13488
    {
        get;
        private set;
    }

    public static string no13489
    {
        get;
        private set;
    }

    public static string no13490
    {
        get;
        private set;
    }

    public static string no13491
    {
        get;
        private set;
    }

    public static string no13492
    {
        get;
        private set;
    }

    public static string no13493
    {
        get;
        private set;
    }

    public static string no13494
    {
        get;
        private set;
    }

    public static string no13495
    {
        get;
        private set;
    }

    public static string no13496
    {
        get;
        private set;
    }

    public static string no13497
    {
        get;
        private set;
    }

    public static string no13498
    {
        get;
        private set;
    }

    public static string no13499
    {
        get;
        private set;
    }

    /// <summary>
    /// The slot is static, so it has no per-instance copy. An assignment made anywhere inside TEXT
    /// is seen by every later read from any caller, and reads before that assignment all see null.
    /// </summary>
    public static string no13500
    {
        get;
        // Assigning null is allowed, because no check runs in the setter. Afterwards the slot
        // reads as null again, exactly as it did before its first assignment.
        private set;
    }

    public static string no13501
    {
        get;
        private set;
    }

    public static string no13502
    {
        get;
        private set;
    }

    public static string no13503
    {
        get;
        private set;
    }

    public static string no13504
    {
        get;
        private set;
    }

    public static string no13505
    {
        get;
        private set;
    }

    public static string no13506
    {
        get;
        private set;
    }

    public static string no13507
    {
        get;
        private set;
    }

    public static string no13508
    {
        get;
        private set;
    }

    public static string no13509
    {
        get;
        private set;
    }

    public static string no13510
    {
        get;
        private set;
    }

    public static string no13511
    {
        get;
        private set;
    }

    public static string no13512
    {
        get;
        private set;
    }

    public static string no13513
    {
        get;
        private set;
    }

    public static string no13514
    {
        get;
        private set;
    }

    public static string no13515
    {
        get;
        private set;
    }

    public static string no13516
    {
        get;
        private set;
    }

    public static string no13517
    {
        get;
        private set;
    }

    public static string no13518
    {
        get;
        private set;
    }

    public static string no13519
    {
        get;
        private set;
    }

    public static string no13520
    {
        get;
        private set;
    }

    public static string no13521
    {
        get;
        private set;
    }

    public static string no13522
    {
        get;
        private set;
    }

    public static string no13523
    {
        get;
        private set;
    }

    public static string no13524
    {
        get;
        private set;
    }

    public static string no13525
    {
        get;
        private set;
    }

    public static string no13526
    {
        get;
        private set;
    }

    public static string no13527
    {
        get;
        private set;
    }

    public static string no13528
    {
        get;
        private set;
    }

    public static string no13529
    {
        get;
        private set;
    }

    public static string no13530
    {
        get;
        private set;
    }

    public static string no13531
    {
        get;
        private set;
    }

    public static string no13532
    {
        get;
        private set;
    }

    public static string no13533
    {
        get;
        private set;
    }

    public static string no13534
    {
        get;
        private set;
    }

    public static string no13535
    {
        get;
        private set;
    }

    public static string no13536
    {
        get;
        private set;
    }

    public static string no13537
    {
        get;
        private set;
    }

    public static string no13538
    {
        get;
        private set;
    }

    public static string no13539
    {
        get;
        private set;
    }

    public static string no13540
    {
        get;
        private set;
    }

    public static string no13541
    {
        get;
        private set;
    }

    public static string no13542
    {
        get;
        private set;
    }

    public static string no13543
    {
        get;
        private set;
    }

    public static string no13544
    {
        get;
        private set;
    }

    public static string no13545
    {
        get;
        private set;
    }

    public static string no13546
    {
        get;
        private set;
    }

    public static string no13547
    {
        get;
        private set;
    }

    public static string no13548
    {
        get;
        private set;
    }

    public static string no13549
    {
        get;
        private set;
    }

    public static string no13550
    {
        get;
        private set;
    }

    public static string no13551
    {
        get;
        private set;
    }

    public static string no13552
    {
        get;
        private set;
    }

    public static string no13553
    {
        get;
        private set;
    }

    public static string no13554
    {
        get;
        private set;
    }

    public static string no13555
    {
        get;
        private set;
    }

    public static string no13556
    {
        get;
        private set;
    }

    public static string no13557
    {
        get;
        private set;
    }

    public static string no13558
    {
        get;
        private set;
    }

    public static string no13559
    {
        get;
        private set;
    }

    public static string no13560
    {
        get;
        private set;
    }

    public static string no13561
    {
        get;
        private set;
    }

    public static string no13562
    {
        get;
        private set;
    }

    public static string no13563
    {
        get;
        private set;
    }

    public static string no13564
    {
        get;
        private set;
    }

    public static string no13565
    {
        get;
        private set;
    }

    public static string no13566
    {
        get;
        private set;
    }

    public static string no13567
    {
        get;
        private set;
    }

    public static string no13568
    {
        get;
        private set;
    }

    public static string no13569
    {
        get;
        private set;
    }

    public static string no13570
    {
        get;
        private set;
    }

    public static string no13571
    {
        get;
        private set;
    }

    public static string no13572
    {
        get;
        private set;
    }

    public static string no13573
    {
        get;
        private set;
    }

    public static string no13574
    {
        get;
        private set;
    }

    public static string no13575
    {
        get;
        private set;
    }

    public static string no13576
    {
        get;
        private set;
    }

    public static string no13577
    {
        get;
        private set;
    }

    public static string no13578
    {
        get;
        private set;
    }

    public static string no13579
    {
        get;
        private set;
    }

    public static string no13580
    {
        get;
        private set;
    }

    public static string no13581
    {
        get;
        private set;
    }

    public static string no13582
    {
        get;
        private set;
    }

    public static string no13583
    {
        get;
        private set;
    }

    public static string no13584
    {
        get;
        private set;
    }

    public static string no13585
    {
        get;
        private set;
    }

    public static string no13586
    {
        get;
        private set;
    }

    public static string no13587
    {
        get;
        private set;
    }

    public static string no13588
    {
        get;
        private set;
    }

    public static string no13589
    {
        get;
        private set;
    }

    public static string no13590
    {
        get;
        private set;
    }

    public static string no13591
    {
        get;
        private set;
    }

    public static string no13592
    {
        get;
        private set;
    }

    public static string no13593
    {
        get;
        private set;
    }

    public static string no13594
    {
        get;
        private set;
    }

    public static string no13595
    {
        get;
        private set;
    }

    public static string no13596
    {
        get;
        private set;
    }

    public static string no13597
    {
        get;
        private set;
    }

    public static string no13598
    {
        get;
        private set;
    }

    public static string no13599
    {
        get;
        private set;
    }

    /// <summary>
    /// Slots may hold equal text, and nothing here forces distinct values. A caller that needs to
    /// know which number produced a string must track the property it read, not compare contents.
    /// </summary>
    public static string no13600
    {
        // A reference read or write is atomic in .NET, so a reader gets either the old or the new
        // string, never a mix. No lock links different slots, though: while several slots are
        // reassigned, a reader on another thread can see some new values alongside some old ones.
        get;
        private set;
    }

    public static string no13601
    {
        get;
        private set;
    }

    public static string no13602
    {
        get;
        private set;
    }

    public static string no13603
    {
        get;
        private set;
    }

    public static string no13604
    {
        get;
        private set;
    }

    public static string no13605
    {
        get;
        private set;
    }

    public static string no13606
    {
        get;
        private set;
    }

    public static string no13607
    {
        get;
        private set;
    }

    public static string no13608
    {
        get;
        private set;
    }

    public static string no13609
    {
        get;
        private set;
    }

    public static string no13610
    {
        get;
        private set;
    }

    public static string no13611
    {
        get;
        private set;
    }

    public static string no13612
    {
        get;
        private set;
    }

    public static string no13613
    {
        get;
        private set;
    }

    public static string no13614
    {
        get;
        private set;
    }

    public static string no13615
    {
        get;
        private set;
    }

    public static string no13616
    {
        get;
        private set;
    }

    public static string no13617
    {
        get;
        private set;
    }

    public static string no13618
    {
        get;
        private set;
    }

    public static string no13619
    {
        get;
        private set;
    }

    public static string no13620
    {
        get;
        private set;
    }

    public static string no13621
    {
        get;
        private set;
    }

    public static string no13622
    {
        get;
        private set;
    }

    public static string no13623
    {
        get;
        private set;
    }

    public static string no13624
    {
        get;
        private set;
    }

    public static string no13625
    {
        get;
        private set;
    }

    public static string no13626
    {
        get;
        private set;
    }

    public static string no13627
    {
        get;
        private set;
    }

    public static string no13628
    {
        get;
        private set;
    }

    public static string no13629
    {
        get;
        private set;
    }

    public static string no13630
    {
        get;
        private set;
    }

    public static string no13631
    {
        get;
        private set;
    }

    public static string no13632
    {
        get;
        private set;
    }

    public static string no13633
    {
        get;
        private set;
    }

    public static string no13634
    {
        get;
        private set;
    }

    public static string no13635
    {
        get;
        private set;
    }

    public static string no13636
    {
        get;
        private set;
    }

    public static string no13637
    {
        get;
        private set;
    }

    public static string no13638
    {
        get;
        private set;
    }

    public static string no13639
    {
        get;
        private set;
    }

    public static string no13640
    {
        get;
        private set;
    }

    public static string no13641
    {
        get;
        private set;
    }

    public static string no13642
    {
        get;
        private set;
    }

    public static string no13643
    {
        get;
        private set;
    }

    public static string no13644
    {
        get;
        private set;
    }

    public static string no13645
    {
        get;
        private set;
    }

    public static string no13646
    {
        get;
        private set;
    }

    public static string no13647
    {
        get;
        private set;
    }

    public static string no13648
    {
        get;
        private set;
    }

    public static string no13649
    {
        get;
        private set;
    }

    public static string no13650
    {
        get;
        private set;
    }

    public static string no13651
    {
        get;
        private set;
    }

    public static string no13652
    {
        get;
        private set;
    }

    public static string no13653
    {
        get;
        private set;
    }

    public static string no13654
    {
        get;
        private set;
    }

    public static string no13655
    {
        get;
        private set;
    }

    public static string no13656
    {
        get;
        private set;
    }

    public static string no13657
    {
        get;
        private set;
    }

    public static string no13658
    {
        get;
        private set;
    }

    public static string no13659
    {
        get;
        private set;
    }

    public static string no13660
    {
        get;
        private set;
    }

    public static string no13661
    {
        get;
        private set;
    }

    public static string no13662
    {
        get;
        private set;
    }

    public static string no13663
    {
        get;
        private set;
    }

    public static string no13664
    {
        get;
        private set;
    }

    public static string no13665
    {
        get;
        private set;
    }

    public static string no13666
    {
        get;
        private set;
    }

    public static string no13667
    {
        get;
        private set;
    }

    public static string no13668
    {
        get;
        private set;
    }

    public static string no13669
    {
        get;
        private set;
    }

    public static string no13670
    {
        get;
        private set;
    }

    public static string no13671
    {
        get;
        private set;
    }

    public static string no13672
    {
        get;
        private set;
    }

    public static string no13673
    {
        get;
        private set;
    }

    public static string no13674
    {
        get;
        private set;
    }

    public static string no13675
    {
        get;
        private set;
    }

    public static string no13676
    {
        get;
        private set;
    }

    public static string no13677
    {
        get;
        private set;
    }

    public static string no13678
    {
        get;
        private set;
    }

    public static string no13679
    {
        get;
        private set;
    }

    public static string no13680
    {
        get;
        private set;
    }

    public static string no13681
    {
        get;
        private set;
    }

    public static string no13682
    {
        get;
        private set;
    }

    public static string no13683
    {
        get;
        private set;
    }

    public static string no13684
    {
        get;
        private set;
    }

    public static string no13685
    {
        get;
        private set;
    }

    public static string no13686
    {
        get;
        private set;
    }

    public static string no13687
    {
        get;
        private set;
    }

    public static string no13688
    {
        get;
        private set;
    }

    public static string no13689
    {
        get;
        private set;
    }

    public static string no13690
    {
        get;
        private set;
    }

    public static string no13691
    {
        get;
        private set;
    }

    public static string no13692
    {
        get;
        private set;
    }

    public static string no13693
    {
        get;
        private set;
    }

    public static string no13694
    {
        get;
        private set;
    }

    public static string no13695
    {
        get;
        private set;
    }

    public static string no13696
    {
        get;
        private set;
    }

    public static string no13697
    {
        get;
        private set;
    }

    public static string no13698
    {
        get;
        private set;
    }

    public static string no13699
    {
        get;
        private set;
    }

    /// <summary>
    /// No event or callback fires when the value changes. Anything that copied the string, such as
    /// displayed text, keeps the old value until it reads the property again.
    /// </summary>
    public static string no13700
    {
        get;
        // Only TEXT members can reach this setter, so any change to how slots are filled, such as
        // new values or a new fill order, has to be made inside TEXT. Callers outside the class
        // need no change.
        private set;
    }

    public static string no13701
    {
        get;
        private set;
    }

    public static string no13702
    {
        get;
        private set;
    }

    public static string no13703
    {
        get;
        private set;
    }

    public static string no13704
    {
        get;
        private set;
    }

    public static string no13705
    {
        get;
        private set;
    }

    public static string no13706
    {
        get;
        private set;
    }

    public static string no13707
    {
        get;
        private set;
    }

    public static string no13708
    {
        get;
        private set;
    }

    public static string no13709
    {
        get;
        private set;
    }

    public static string no13710
    {
        get;
        private set;
    }

    public static string no13711
    {
        get;
        private set;
    }

    public static string no13712
    {
        get;
        private set;
    }

    public static string no13713
    {
        get;
        private set;
    }

    public static string no13714
    {
        get;
        private set;
    }

    public static string no13715
    {
        get;
        private set;
    }

    public static string no13716
    {
        get;
        private set;
    }

    public static string no13717
    {
        get;
        private set;
    }

    public static string no13718
    {
        get;
        private set;
    }

    public static string no13719
    {
        get;
        private set;
    }

    public static string no13720
    {
        get;
        private set;
    }

    public static string no13721
    {
        get;
        private set;
    }

    public static string no13722
    {
        get;
        private set;
    }

    public static string no13723
    {
        get;
        private set;
    }

    public static string no13724
    {
        get;
        private set;
    }

    public static string no13725
    {
        get;
        private set;
    }

    public static string no13726
    {
        get;
        private set;
    }

    public static string no13727
    {
        get;
        private set;
    }

    public static string no13728
    {
        get;
        private set;
    }

    public static string no13729
    {
        get;
        private set;
    }

    public static string no13730
    {
        get;
        private set;
    }

    public static string no13731
    {
        get;
        private set;
    }

    public static string no13732
    {
        get;
        private set;
    }

    public static string no13733
    {
        get;
        private set;
    }

    public static string no13734
    {
        get;
        private set;
    }

    public static string no13735
    {
        get;
        private set;
    }

    public static string no13736
    {
        get;
        private set;
    }

    public static string no13737
    {
        get;
        private set;
    }

    public static string no13738
    {
        get;
        private set;
    }

    public static string no13739
    {
        get;
        private set;
    }

    public static string no13740
    {
        get;
        private set;
    }

    public static string no13741
    {
        get;
        private set;
    }

    public static string no13742
    {
        get;
        private set;
    }

    public static string no13743
    {
        get;
        private set;
    }

    public static string no13744
    {
        get;
        private set;
    }

    public static string no13745
    {
        get;
        private set;
    }

    public static string no13746
    {
        get;
        private set;
    }

    public static string no13747
    {
        get;
        private set;
    }

    public static string no13748
    {
        get;
        private set;
    }

    public static string no13749
    {
        get;
        private set;
    }

    public static string no13750
    {
        get;
        private set;
    }

    public static string no13751
    {
        get;
        private set;
    }

    public static string no13752
    {
        get;
        private set;
    }

    public static string no13753
    {
        get;
        private set;
    }

    public static string no13754
    {
        get;
        private set;
    }

    public static string no13755
    {
        get;
        private set;
    }

    public static string no13756
    {
        get;
        private set;
    }

    public static string no13757
    {
        get;
        private set;
    }

    public static string no13758
    {
        get;
        private set;
    }

    public static string no13759
    {
        get;
        private set;
    }

    public static string no13760
    {
        get;
        private set;
    }

    public static string no13761
    {
        get;
        private set;
    }

    public static string no13762
    {
        get;
        private set;
    }

    public static string no13763
    {
        get;
        private set;
    }

    public static string no13764
    {
        get;
        private set;
    }

    public static string no13765
    {
        get;
        private set;
    }

    public static string no13766
    {
        get;
        private set;
    }

    public static string no13767
    {
        get;
        private set;
    }

    public static string no13768
    {
        get;
        private set;
    }

    public static string no13769
    {
        get;
        private set;
    }

    public static string no13770
    {
        get;
        private set;
    }

    public static string no13771
    {
        get;
        private set;
    }

    public static string no13772
    {
        get;
        private set;
    }

    public static string no13773
    {
        get;
        private set;
    }

    public static string no13774
    {
        get;
        private set;
    }

    public static string no13775
    {
        get;
        private set;
    }

    public static string no13776
    {
        get;
        private set;
    }

    public static string no13777
    {
        get;
        private set;
    }

    public static string no13778
    {
        get;
        private set;
    }

    public static string no13779
    {
        get;
        private set;
    }

    public static string no13780
    {
        get;
        private set;
    }

    public static string no13781
    {
        get;
        private set;
    }

    public static string no13782
    {
        get;
        private set;
    }

    public static string no13783
    {
        get;
        private set;
    }

    public static string no13784
    {
        get;
        private set;
    }

    public static string no13785
    {
        get;
        private set;
    }

    public static string no13786
    {
        get;
        private set;
    }

    public static string no13787
    {
        get;
        private set;
    }

    public static string no13788
    {
        get;
        private set;
    }

    public static string no13789
    {
        get;
        private set;
    }

    public static string no13790
    {
        get;
        private set;
    }

    public static string no13791
    {
        get;
        private set;
    }

    public static string no13792
    {
        get;
        private set;
    }

    public static string no13793
    {
        get;
        private set;
    }

    public static string no13794
    {
        get;
        private set;
    }

    public static string no13795
    {
        get;
        private set;
    }

    public static string no13796
    {
        get;
        private set;
    }

    public static string no13797
    {
        get;
        private set;
    }

    public static string no13798
    {
        get;
        private set;
    }

    public static string no13799
    {
        get;
        private set;
    }

    /// <summary>
    /// The number in the name is the only thing that identifies the slot. Renaming it breaks every
    /// caller that refers to no13800 at compile time, and the step-of-one order no longer holds if
    /// a number in the run is skipped or repeated.
    /// </summary>
    public static string no13800
    {
        // Reading has no side effect and costs the same whether or not the slot was assigned.
        // Calling it many times returns the same reference each time.
        get;
        private set;
    }

    public static string no13801
    {
        get;
        private set;
    }

    public static string no13802
    {
        get;
        private set;
    }

    public static string no13803
    {
        get;
        private set;
    }

    public static string no13804
    {
        get;
        private set;
    }

    public static string no13805
    {
        get;
        private set;
    }

    public static string no13806
    {
        get;
        private set;
    }

    public static string no13807
    {
        get;
        private set;
    }

    public static string no13808
    {
        get;
        private set;
    }

    public static string no13809
    {
        get;
        private set;
    }

    public static string no13810
    {
        get;
        private set;
    }

    public static string no13811
    {
        get;
        private set;
    }

    public static string no13812
    {
        get;
        private set;
    }

    public static string no13813
    {
        get;
        private set;
    }

    public static string no13814
    {
        get;
        private set;
    }

    public static string no13815
    {
        get;
        private set;
    }

    public static string no13816
    {
        get;
        private set;
    }

    public static string no13817
    {
        get;
        private set;
    }

    public static string no13818
    {
        get;
        private set;
    }

    public static string no13819
    {
        get;
        private set;
    }

    public static string no13820
    {
        get;
        private set;
    }

    public static string no13821
    {
        get;
        private set;
    }

    public static string no13822
    {
        get;
        private set;
    }

    public static string no13823
    {
        get;
        private set;
    }

    public static string no13824
    {
        get;
        private set;
    }

    public static string no13825
    {
        get;
        private set;
    }

    public static string no13826
    {
        get;
        private set;
    }

    public static string no13827
    {
        get;
        private set;
    }

    public static string no13828
    {
        get;
        private set;
    }

    public static string no13829
    {
        get;
        private set;
    }

    public static string no13830
    {
        get;
        private set;
    }

    public static string no13831
    {
        get;
        private set;
    }

    public static string no13832
    {
        get;
        private set;
    }

    public static string no13833
    {
        get;
        private set;
    }

    public static string no13834
    {
        get;
        private set;
    }

    public static string no13835
    {
        get;
        private set;
    }

    public static string no13836
    {
        get;
        private set;
    }

    public static string no13837
    {
        get;
        private set;
    }

    public static string no13838
    {
        get;
        private set;
    }

    public static string no13839
    {
        get;
        private set;
    }

    public static string no13840
    {
        get;
        private set;
    }

    public static string no13841
    {
        get;
        private set;
    }

    public static string no13842
    {
        get;
        private set;
    }

    public static string no13843
    {
        get;
        private set;
    }

    public static string no13844
    {
        get;
        private set;
    }

    public static string no13845
    {
        get;
        private set;
    }

    public static string no13846
    {
        get;
        private set;
    }

    public static string no13847
    {
        get;
        private set;
    }

    public static string no13848
    {
        get;
        private set;
    }

    public static string no13849
    {
        get;
        private set;
    }

    public static string no13850
    {
        get;
        private set;
    }

    public static string no13851
    {
        get;
        private set;
    }

    public static string no13852
    {
        get;
        private set;
    }

    public static string no13853
    {
        get;
        private set;
    }

    public static string no13854
    {
        get;
        private set;
    }

    public static string no13855
    {
        get;
        private set;
    }

    public static string no13856
    {
        get;
        private set;
    }

    public static string no13857
    {
        get;
        private set;
    }

    public static string no13858
    {
        get;
        private set;
    }

    public static string no13859
    {
        get;
        private set;
    }

    public static string no13860
    {
        get;
        private set;
    }

    public static string no13861
    {
        get;
        private set;
    }

    public static string no13862
    {
        get;
        private set;
    }

    public static string no13863
    {
        get;
        private set;
    }

    public static string no13864
    {
        get;
        private set;
    }

    public static string no13865
    {
        get;
        private set;
    }

    public static string no13866
    {
        get;
        private set;
    }

    public static string no13867
    {
        get;
        private set;
    }

    public static string no13868
    {
        get;
        private set;
    }

    public static string no13869
    {
        get;
        private set;
    }

    public static string no13870
    {
        get;
        private set;
    }

    public static string no13871
    {
        get;
        private set;
    }

    public static string no13872
    {
        get;
        private set;
    }

    public static string no13873
    {
        get;
        private set;
    }

    public static string no13874
    {
        get;
        private set;
    }

    public static string no13875
    {
        get;
        private set;
    }

    public static string no13876
    {
        get;
        private set;
    }

    public static string no13877
    {
        get;
        private set;
    }

    public static string no13878
    {
        get;
        private set;
    }

    public static string no13879
    {
        get;
        private set;
    }

    public static string no13880
    {
        get;
        private set;
    }

    public static string no13881
    {
        get;
        private set;
    }

    public static string no13882
    {
        get;
        private set;
    }

    public static string no13883
    {
        get;
        private set;
    }

    public static string no13884
    {
        get;
        private set;
    }

    public static string no13885
    {
        get;
        private set;
    }

    public static string no13886
    {
        get;
        private set;
    }

    public static string no13887
    {
        get;
        private set;
    }

    public static string no13888
    {
        get;
        private set;
    }

    public static string no13889
    {
        get;
        private set;
    }

    public static string no13890
    {
        get;
        private set;
    }

    public static string no13891
    {
        get;
        private set;
    }

    public static string no13892
    {
        get;
        private set;
    }

    public static string no13893
    {
        get;
        private set;
    }

    public static string no13894
    {
        get;
        private set;
    }

    public static string no13895
    {
        get;
        private set;
    }

    public static string no13896
    {
        get;
        private set;
    }

    public static string no13897
    {
        get;
        private set;
    }

    public static string no13898
    {
        get;
        private set;
    }

    public static string no13899
    {
        get;
        private set;
    }

    /// <summary>
    /// no13900 is the 590th slot (13900 − 13311 = 589 before it). After it come no13901 through
    /// no13913, so 13 more slots complete the block.
    /// </summary>
    public static string no13900
    {
        get;
        // As with every slot, the value assigned last wins. If TEXT assigns this slot twice, the
        // first string is dropped and readers after the second assignment see only the second.
        private set;
    }

    public static string no13901
    {
        get;
        private set;
    }

    public static string no13902
    {
        get;
        private set;
    }

    public static string no13903
    {
        get;
        private set;
    }

    public static string no13904
    {
        get;
        private set;
    }

    public static string no13905
    {
        get;
        private set;
    }

    public static string no13906
    {
        get;
        private set;
    }

    public static string no13907
    {
        get;
        private set;
    }

    public static string no13908
    {
        get;
        private set;
    }

    public static string no13909
    {
        get;
        private set;
    }

    public static string no13910
    {
        get;
        private set;
    }

    public static string no13911
    {
        get;
        private set;
    }

    public static string no13912
    {
        get;
        private set;
    }

    /// <summary>
    /// Last slot of the block. The run from no13311 to here has 13913 − 13311 + 1 = 603 properties
    /// with no gaps, and a slot added after it keeps the step-of-one pattern only if it is named
    /// no13914.
    /// </summary>
    public static string no13913
    {
        // Like every other getter here, it returns null until TEXT assigns the slot.
        get;
        private set;
    }
}
}
